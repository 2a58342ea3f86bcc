/*
 * Removes every element that counts as locked content, so text inside locked ranges is left out of
 * the comparison.
 */
using System.Collections.Generic;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Extensions;

namespace Soltenor.Consistency.Checks.Filters
{
    internal class IgnoreLockedContentConsistencyFilter : IConsistencyFilter
    {
        public void Apply(List<SegmentElement> elements) 
        {
            elements.RemoveAll(x => x.IsLockedContent());
        }
    }
}
