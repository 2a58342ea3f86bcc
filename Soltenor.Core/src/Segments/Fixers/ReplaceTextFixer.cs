/*
 * Replaces text inside one or more ranges of a segment, working on cloned elements so that the
 * segment itself changes only in Fix. The constructor clones the elements, moves the ranges onto
 * the clones and builds the preview at once. CreatePreview removes each range's editable text,
 * inserts its replacement and shifts later ranges on the same element so their offsets stay valid.
 * Fix then copies the preview's elements back into the segment.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Soltenor.Core.Segments.Fixers
{
    public class ReplaceTextFixer : IFixer
    {
        #region Fields

        private readonly List<string> _replacingTexts;
        protected readonly ISegment _segment;
        /// <summary>
        /// These ranges refer to the clone elements and are moved in place while the preview is
        /// built.
        /// </summary>
        protected readonly List<SegmentRange> _fixedRanges;
        protected List<SegmentElement> _cloneElements;
        protected SegmentViewModel _preview;

        #endregion

        #region Properties

        public ReadOnlyCollection<string> FixedValues
        {
            get { return _replacingTexts.AsReadOnly(); }
        }

        public SegmentViewModel Preview
        {
            get { return _preview ?? (_preview = CreatePreview()); }
        }

        #endregion

        #region Constructors

        public ReplaceTextFixer(ISegment segment, SegmentRange fixedRange, string replacingText)
            : this(segment, new List<SegmentRange> { fixedRange }, new List<string> { replacingText })
        {
        }

        public ReplaceTextFixer(ISegment segment, List<SegmentRange> fixedRanges, string replacingText)
            : this(segment, fixedRanges, Enumerable.Repeat(replacingText, fixedRanges.Count).ToList())
        {
        }

        public ReplaceTextFixer(ISegment segment, List<SegmentRange> fixedRanges, List<string> replacingTexts)
        {
            if (replacingTexts.Count != fixedRanges.Count)
            {
                throw new ArgumentException("Replacing text collection must have the same size as fixed ranges collection");
            }

            _segment = segment;
            // Must run before CloneRanges, which looks up clones in this list by element position.
            _cloneElements = segment.GetAllElements().Select(x => x.Clone()).ToList();
            _fixedRanges = CloneRanges(segment, fixedRanges);
            _replacingTexts = replacingTexts;
            _preview = CreatePreview();
        }

        #endregion

        #region Interfaces

        public void Fix()
        {
            _segment.Update(Preview.Segment.GetAllElements());
        }

        #endregion

        private List<SegmentRange> CloneRanges(ISegment segment, List<SegmentRange> ranges)
        {
            var cloneRanges = new List<SegmentRange>();
            foreach (var segmentRange in ranges)
            {
                // Each element range moves to the clone at the same position as its element in the
                // segment, keeping its start and end.
                var cloneElementRanges = segmentRange.Ranges.Select(r => new { r, newEl = _cloneElements[segment.GetAllElements().IndexOf(r.Element)] })
                    .Select(a => new ElementRange(a.newEl, a.r.Start, a.r.End));
                cloneRanges.Add(new SegmentRange(cloneElementRanges.ToList()));
            }

            return cloneRanges;
        }

        protected SegmentViewModel CreatePreview()
        {
            for (var i = 0; i < _fixedRanges.Count; i++)
            {
                for (var j = _fixedRanges[i].Ranges.Count - 1; j >= 0; j--)
                {
                    var range = _fixedRanges[i].Ranges[j];
                    if (range.Element.CanChangeText)
                    {
                        RemoveRange(range);
                        // Example: in "Hello world" the range 6..10 (inclusive end, length 5)
                        // loses "world", giving "Hello ", and its End drops by 5 to 5, one before
                        // Start, so the range is now empty.
                        UpdateRanges(range, -range.Length);
                    }
                }

                var updatedRange = GetUpdatedRange(i);
                // Continuing the example, "there" goes in at 6, giving "Hello there", and
                // UpdateRanges lifts End back to 10, so the range now covers the new text.
                AddRange(updatedRange, _replacingTexts[i]);
                UpdateRanges(updatedRange, _replacingTexts[i].Length);
            }

            ClearEmptyRanges();
            ClearEmptyElements();
            return new SegmentViewModel(new Segment(_cloneElements, false, _segment.LanguageService), _segment.Tu.Languages.Target, _fixedRanges);
        }

        protected void RemoveRange(ElementRange range)
        {
            var newText = range.Element.Text.Remove(range.Start, range.Length);
            range.Element.ChangeText(newText);
        }

        protected void UpdateRanges(ElementRange range, int shift)
        {
            // Only ranges on the same element that start at or after the changed range move. The
            // changed range only has its End moved, so it shrinks on removal and grows on
            // insertion.
            foreach (var elementRange in _fixedRanges.SelectMany(x => x.Ranges).Where(x => x.Element.Equals(range.Element)))
            {
                if (!elementRange.Equals(range) && elementRange.Start >= range.Start)
                {
                    elementRange.Start += shift;
                    elementRange.End += shift;
                }
            }

            range.End += shift;
        }

        protected void AddRange(ElementRange range, string addText)
        {
            var newText = range.Element.Text.Insert(range.Start, addText);
            range.Element.ChangeText(newText);
        }

        protected void ClearEmptyRanges()
        {
            foreach (var segmentRange in _fixedRanges)
            {
                segmentRange.Ranges.RemoveAll(x => x.IsEmpty);
            }

            // A segment range is dropped when none of its parts can change text; All is true on an
            // empty list, so a range with no parts left is dropped too.
            _fixedRanges.RemoveAll(x => x.Ranges.All(r => !r.Element.CanChangeText));
        }

        protected ElementRange GetUpdatedRange(int index)
        {
            var range = _fixedRanges[index].Ranges.FirstOrDefault(x => x.Element.CanChangeText);
            if (range == null)
            {
                var oldRange = _fixedRanges[index].Ranges.First();
                var newElement = new TextSegmentElement(string.Empty);
                // With End one before Start the new range is empty, so the insert-and-shift that
                // follows makes it cover exactly the inserted text. First throws if the range has
                // no parts at all.
                range = new ElementRange(newElement, 0, -1);

                var index2 = _cloneElements.IndexOf(oldRange.Element);
                // The new element goes before the first part's element when that part starts at
                // its beginning, and after it otherwise.
                if (oldRange.Start != 0)
                {
                    index2++;
                }
                _cloneElements.Insert(index2, newElement);
                _fixedRanges[index].Ranges.Insert(0, range);
            }

            return range;
        }

        protected void ClearEmptyElements()
        {
            _cloneElements.RemoveAll(x => x.CanChangeText && string.IsNullOrEmpty(x.Text));
        }
    }
}
