/*
 * Drops comment tag elements from the list entirely, so comments play no part in the compared
 * text.
 */
using System.Collections.Generic;
using Soltenor.Core.Segments;

namespace Soltenor.Consistency.Checks.Filters
{
    internal class IgnoreCommentsConsistencyFilter : IConsistencyFilter
    {
        public void Apply(List<SegmentElement> elements) 
        {
            elements.RemoveAll(x => x is CommentTagSegmentElement);
        }
    }
}
