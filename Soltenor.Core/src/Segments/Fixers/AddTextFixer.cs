/*
 * Adds no behaviour of its own to ReplaceTextFixer. Its constructors mirror the base ones and pass
 * the texts on as replacements, so each text is inserted in place of its range's current content.
 */
using System.Collections.Generic;
using System.Linq;

namespace Soltenor.Core.Segments.Fixers
{
    public class AddTextFixer : ReplaceTextFixer
    {
        public AddTextFixer(ISegment segment, SegmentRange fixedRange, string addingText)
            : this(segment, new List<SegmentRange> { fixedRange }, new List<string> { addingText })
        {
        }

        public AddTextFixer(ISegment segment, List<SegmentRange> fixedRanges, string addingText)
            : this(segment, fixedRanges, Enumerable.Repeat(addingText, fixedRanges.Count).ToList())
        {
        }

        public AddTextFixer(ISegment segment, List<SegmentRange> fixedRanges, List<string> addingTexts)
            : base(segment, fixedRanges, addingTexts)
        {
        }
    }
}
