/*
 * Lowercases each editable element's text with invariant culture rules, so case alone never splits
 * or reports a group; elements that are not editable keep their case.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Segments;

namespace Soltenor.Consistency.Checks.Filters
{
    internal class IgnoreCaseConsistencyFilter : IConsistencyFilter
    {
        public void Apply(List<SegmentElement> elements) 
        {
            foreach (var element in elements.Where(x => x.CanChangeText))
            {
                element.ChangeText(element.Text.ToLowerInvariant());
            }
        }
    }
}
