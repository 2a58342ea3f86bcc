/*
 * Holds the ranges to highlight in the original view and in the changed view.
 */
using System.Collections.Generic;

namespace Soltenor.Core.Segments.Differs
{
    public class ViewDifferences
    {
        public List<SegmentRange> Original { get; set; }
        public List<SegmentRange> Changed { get; set; }
    }
}
