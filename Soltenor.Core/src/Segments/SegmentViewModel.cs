/*
 * Holds a segment, its language and its highlight ranges for display. From these it derives two
 * things: each element's highlighted parts, clipped to the element's text in a tag mode and
 * merged, and the positions of start or end tags that have no partner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Domain.Enums;
using Soltenor.Core.Mvvm;
using Soltenor.Utilities.Languages;

namespace Soltenor.Core.Segments
{
    /// <summary>
    /// A segment shown with its highlighted ranges.
    /// </summary>
    public class SegmentViewModel : ViewModelBase
    {
        private bool _isManuallyEditable;
        /// <summary>
        /// Stays null until InvalidStartEndTagIndexes is first read; after that the computed set is
        /// kept.
        /// </summary>
        private HashSet<int> _invalidStartEndTagIndexes;

        public ISegment Segment { get; private set; }
        public Language SegmentLanguage { get; private set; }
        /// <summary>
        /// Never null: no highlights give an empty list.
        /// </summary>
        public List<SegmentRange> Highlights { get; private set; }

        public bool IsManuallyEditable
        {
            get => _isManuallyEditable;
            set => SetProperty(ref _isManuallyEditable, value);
        }

        /// <summary>
        /// Positions, counted over start and end tags only, of the tags that have no partner.
        /// </summary>
        public HashSet<int> InvalidStartEndTagIndexes => _invalidStartEndTagIndexes ?? (_invalidStartEndTagIndexes = FindInvalidTags());

        public SegmentViewModel(ISegment segment, Language segmentLanguage, List<SegmentRange> highlights)
        {
            Segment = segment;
            SegmentLanguage = segmentLanguage;
            // A null list is replaced so that GetHighlights can query Highlights without a check.
            Highlights = highlights ?? new List<SegmentRange>();
        }

        /// <summary>
        /// The highlighted parts of one element as shown in the given tag mode, sorted and merged,
        /// End inclusive. A tag shown in another form than its long text is highlighted whole.
        /// </summary>
        public List<ElementRange> GetHighlights(SegmentElement element, TagMode mode)
        {
            // Ranges from every highlight that belong to this element; null highlights, null range
            // lists, null ranges and empty ranges are dropped.
            var ranges = Highlights.Where(h => h?.Ranges != null).SelectMany(h => h.Ranges)
                .Where(r => r != null && r.Element == element && !r.IsEmpty).ToList();
            var text = element.GetText(mode) ?? string.Empty;
            if (ranges.Count == 0 || text.Length == 0) return new List<ElementRange>();
            // A tag shown in a form other than its long text gets one range over all of it, e.g. a
            // shown text of 3 characters gives 0..2.
            if (element is TagSegmentElement && text != element.GetText(TagMode.Long))
                return new List<ElementRange> { new ElementRange(element, 0, text.Length - 1) };

            var result = new List<ElementRange>();
            // Sorted by start, each range is clipped to 0..Length-1 and merged into the previous
            // result when it overlaps or touches it; e.g. for 10 characters, 2..4, 5..7 and 9..15
            // give 2..7 and 9..9.
            foreach (var r in ranges.OrderBy(r => r.Start))
            {
                var start = Math.Max(0, r.Start);
                var end = Math.Min(text.Length - 1, r.End);
                // A range lying wholly outside the text is empty after clipping and is skipped.
                if (start > end) continue;
                var last = result.LastOrDefault();
                // Merging widens the last result's End in place.
                if (last != null && start <= last.End + 1)
                    last.End = Math.Max(last.End, end);
                else
                    result.Add(new ElementRange(element, start, end));
            }

            return result;
        }

        /// <summary>
        /// Pairs tags like brackets: each end tag takes the latest still-open start tag with the
        /// same Id, or with any Id when either Id is empty.
        /// </summary>
        private HashSet<int> FindInvalidTags()
        {
            var invalid = new HashSet<int>();
            var open = new List<KeyValuePair<int, TagSegmentElement>>();
            // Only start and end tags advance index; text and standalone tags are not counted.
            var index = 0;
            foreach (var tag in Segment.GetAllElements().OfType<TagSegmentElement>())
            {
                if (tag.Kind == TagKind.Start)
                {
                    open.Add(new KeyValuePair<int, TagSegmentElement>(index++, tag));
                }
                else if (tag.Kind == TagKind.End)
                {
                    var match = open.LastOrDefault(o => string.IsNullOrEmpty(tag.Id) || string.IsNullOrEmpty(o.Value.Id) || o.Value.Id == tag.Id);
                    // A default pair, meaning no match was found, has a null Value.
                    if (match.Value != null) open.Remove(match);
                    else invalid.Add(index);
                    index++;
                }
            }

            // Start tags still open are invalid too; e.g. Start a, End b, Start c, End c gives
            // indexes 0 and 1.
            invalid.UnionWith(open.Select(o => o.Key));
            return invalid;
        }
    }
}
