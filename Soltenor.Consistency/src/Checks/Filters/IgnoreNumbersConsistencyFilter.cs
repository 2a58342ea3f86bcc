/*
 * Deletes every match of the shared real-number pattern from each editable element's text, so
 * units that differ only in their numbers group together and compare equal.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Segments;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Consistency.Checks.Filters
{
    internal class IgnoreNumbersConsistencyFilter : IConsistencyFilter
    {
        public void Apply(List<SegmentElement> elements)
        {
            foreach (var element in elements.Where(x => x.CanChangeText))
            {
                element.ChangeText(RegexUtils.Numbers.FuzzyRealNumber.Replace(element.Text, string.Empty));
            }
        }
    }
}
