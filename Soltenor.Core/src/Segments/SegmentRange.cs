/*
 * A SegmentRange is a list of element ranges, each tied to one element of a segment with start and
 * end positions that are both inclusive. It tests containment, overlap and adjacency against
 * another range by comparing element ranges on the same element instance. SegmentRangeMatch
 * attaches matched text to a range, NumberRangeMatch attaches a number and a flag to a match, and
 * TuRanges groups source and target range lists for one translation unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Checking.Errors;

namespace Soltenor.Core.Segments
{
    public class SegmentRange
    {
        public List<ElementRange> Ranges { get; set; }

        public SegmentRange(ElementRange range)
            : this(new List<ElementRange> { range })
        {
        }

        public SegmentRange(List<ElementRange> ranges)
        {
            Ranges = ranges;
        }

        public bool Contains(SegmentRange sr)
        {
            // A null argument counts as contained.
            if (sr == null)
                return true; //reported errors should not be hidden... 
            return sr.IncludedIn(this);
        }

        public bool IncludedIn(SegmentRange sr)
        {
            if (sr == null)
                return false; //reported errors should not be hidden... 
            // Every element range here must lie inside some range of sr on the same element. For
            // example, [2..5] lies inside [0..9], but [2..12] does not. An empty Ranges list
            // passes.
            foreach (var r in Ranges)
            {
                var lrl = sr.Ranges
                     .Where(x => x.Element == r.Element).ToList();

                if (!lrl.Any(x => x.Start <= r.Start && !(r.End > x.End)))//if a range doesn't meet the condition, then the segment range doesn't meet the condition
                    return false;
            }
            return true;
        }

        public bool Overlaps(SegmentRange sr)
        {
            if (sr == null)
                return false; //reported errors should not be hidden... 
            // Bounds are inclusive, so [0..3] and [3..6] overlap because they share position 3.
            return Ranges.Any(r => sr.Ranges.Any(x => x.Element == r.Element && (x.Start <= r.End && !(r.Start > x.End))));
        }

        public bool Precedes(SegmentRange sr, ISegment rangeSegment)
        {
            if (sr == null)
                return false;

            var allElements = rangeSegment.GetAllElements();

            // Positions are indexes into the segment's full element list, so the test can tell
            // which element comes next.
            var elementPositions = Ranges.Select(r => new { ElRange = r, Position = allElements.IndexOf(r.Element) }).ToList();
            var srElementPositions = sr.Ranges.Select(r => new { ElRange = r, Position = allElements.IndexOf(r.Element) }).ToList();


            // Only this range's last element range and sr's first element range are compared.
            var lastEl = elementPositions.Last();
            var firstEl = srElementPositions.First();

            // Within one element the next range must start right after this one ends; for example,
            // [0..3] is followed by [4..7].
            var conditionInSameElement = (lastEl.Position == firstEl.Position
                                          && (lastEl.ElRange.End + 1 == firstEl.ElRange.Start));//NB+1
            // Across elements, this range must end on the last character of its element and sr
            // must start at 0 in the very next element.
            var conditionInDifferentElement = (lastEl.Position + 1 == firstEl.Position
                                               && lastEl.ElRange.End == lastEl.ElRange.Element.Text.Length - 1
                                               && firstEl.ElRange.Start == 0); //NB++

            return conditionInSameElement || conditionInDifferentElement;
        }

        public bool Follows(SegmentRange sr, ISegment rangeSegment)
        {
            if (sr == null)
                return false;

            // Follows is Precedes with the two ranges swapped.
            return sr.Precedes(this, rangeSegment);
        }
    }

    public class SegmentRangeMatch : SegmentRange
    {
        public string Value { get; set; }

        public SegmentRangeMatch(SegmentRange range, string value)
            : base(range.Ranges)
        {
            Value = value;
        }
    }

    public class NumberRangeMatch
    {
        public SegmentRangeMatch Match { get; private set; }
        public decimal Number { get; private set; }

        public bool TextNumber { get; private set; }

        public NumberRangeMatch(SegmentRangeMatch match, decimal number, bool textNumber)
        {
            Match = match;
            Number = number;
            TextNumber = textNumber;
        }
    }

    public class TuRanges
    {
        public ITranslationUnit Tu { get; private set; }

        public List<SegmentRange> Source { get; private set; }

        public List<SegmentRange> Target { get; private set; }

        public TuRanges(ITranslationUnit tu, List<SegmentRange> source, List<SegmentRange> target)
        {
            Tu = tu;
            Source = source;
            Target = target;
        }
    }
}
