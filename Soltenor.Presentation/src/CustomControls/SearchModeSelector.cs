/*
 * A ComboBox listing every SearchMode value, shown with its localized description from the Search
 * resources. Items are description/mode pairs, and SelectedValuePath makes SelectedValue the
 * SearchMode itself.
 */
using System.Linq;
using System.Windows.Controls;
using Soltenor.Core.AppSettings.Models;

namespace Soltenor.Presentation.CustomControls
{
    public class SearchModeSelector : ComboBox
    {
        /// <summary>
        /// Holds every defined SearchMode in the order Enum.GetValues returns them; it is computed
        /// once for the type.
        /// </summary>
        private static readonly SearchMode[] _enums = (SearchMode[])System.Enum.GetValues(typeof(SearchMode));

        public SearchModeSelector()
        {
            var items =  _enums.Select(mode => new System.Collections.Generic.KeyValuePair<string, SearchMode>(GetDescription(mode), mode));
            ItemsSource = items.ToList();
            SelectedValuePath = "Value";
        }

        private static string GetDescription(SearchMode mode)
        {
            switch (mode)
            {
                case SearchMode.SourceAndTarget:
                    return Core.Resources.Search.SourceAndTarget;
                case SearchMode.SourceNotTarget:
                    return Core.Resources.Search.SourceNotTarget;
                case SearchMode.TargetNotSource:
                    return Core.Resources.Search.TargetNotSource;
                case SearchMode.DifferentAmountInSourceAndTarget:
                    return Core.Resources.Search.DifferentAmountSourceAndTarget;
                default:
                    // The list is built from every enum value, so a SearchMode member with no case
                    // here makes the constructor throw.
                    throw new System.NotSupportedException("Unknown search mode");
            }
        }
    }
}
