/*
 * Removes tag elements so compared text holds no tags; the checks then diff tag-free views too.
 */
using System.Collections.Generic;
using Soltenor.Core.Segments;

namespace Soltenor.Consistency.Checks.Filters
{
    internal class IgnoreTagsConsistencyFilter : IConsistencyFilter
    {
        public void Apply(List<SegmentElement> elements) 
        {
            elements.RemoveAll(x => x is TagSegmentElement);
        }
    }
}
