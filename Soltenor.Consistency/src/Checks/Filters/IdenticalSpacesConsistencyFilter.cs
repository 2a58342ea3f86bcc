/*
 * Normalizes spacing in each editable element's text so units that differ only in spacing compare
 * alike; elements whose text cannot change are left as they are.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Segments;
using Soltenor.Utilities.Extensions;

namespace Soltenor.Consistency.Checks.Filters
{
    internal class IdenticalSpacesConsistencyFilter : IConsistencyFilter
    {
        public void Apply(List<SegmentElement> elements)
        {
            foreach (var element in elements.Where(x => x.CanChangeText))
            {
                element.ChangeText(element.Text.NormalizedSpaces());
            }
        }
    }
}
