/*
 * Replaces the region's sort with an ordinal comparison of the text in each view's
 * ViewSortHintAttribute, so views are ordered by hint strings.
 */
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.Practices.Prism.Regions;

namespace Soltenor.Presentation.PrismExtensions.Behaviours
{
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class OverrideRegionDefaultSortBehavoir : RegionBehavior
    {
        protected override void OnAttach()
        {
            Region.SortComparison = CompareTabs;
        }

        private static int CompareTabs(object x, object y)
        {
            var hint1 = GetSortHint(x);
            var hint2 = GetSortHint(y);

            return System.StringComparer.Ordinal.Compare(hint1, hint2);
        }

        private static string GetSortHint(object view)
        {
            // Inherited attributes count; a view without one gets null, which the ordinal comparer
            // places before any hint.
            var attribute = view.GetType().GetCustomAttributes(typeof(ViewSortHintAttribute), true).FirstOrDefault() as ViewSortHintAttribute;
            return attribute?.Hint;
        }
    }

}
