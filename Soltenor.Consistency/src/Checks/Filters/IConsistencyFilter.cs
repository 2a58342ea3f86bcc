/*
 * Contract for consistency filters, each applied to a list of segment elements.
 */
using Soltenor.Core.Segments;
using System.Collections.Generic;


namespace Soltenor.Consistency.Checks.Filters
{
    public interface IConsistencyFilter
    {
        void Apply(List<SegmentElement> elements);
    }
}
