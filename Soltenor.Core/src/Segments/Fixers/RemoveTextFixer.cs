/*
 * Builds on ReplaceTextFixer with an empty replacement for every range, so each range's text is
 * deleted and elements left empty are dropped from the preview.
 */
using System.Collections.Generic;

namespace Soltenor.Core.Segments.Fixers
{
    public class RemoveTextFixer : ReplaceTextFixer
    {
        public RemoveTextFixer(ISegment segment, SegmentRange fixedRange)
            : this(segment, new List<SegmentRange> { fixedRange })
        {
        }

        public RemoveTextFixer(ISegment segment, List<SegmentRange> fixedRanges)
            : base(segment, fixedRanges, string.Empty)
        {
            _preview = CreatePreview();
        }
    }
}
