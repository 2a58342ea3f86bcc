/*
 * Builds one flat string from a segment's elements for searching and maps match positions back to
 * element ranges. Each element adds its long-form text, except that elements a subclass marks as
 * skipping add a substitute view string, and the constructor records where each substitution
 * happened. The search methods run a regex over Text, drop empty matches and pass each match's
 * index and length to GetRange. GetRange converts view offsets to long-form offsets and splits
 * them across elements.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Soltenor.Core.Domain.Enums;
using Soltenor.Core.Segments.Enums;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Core.Segments.Views
{
    [DebuggerDisplay("{Text}")]
    internal abstract class SegmentView : ISegmentView
    {
        private readonly List<SegmentElement> _elements;
        protected readonly TagValueType _tagValueType;
        /// <summary>
        /// Each entry holds an element's start in the long-form text plus its actual and view
        /// lengths, in element order, which ApplyMissingRanges relies on.
        /// </summary>
        private readonly List<SkippingViewRange> _skippingRanges = new List<SkippingViewRange>();

        protected abstract string GetSkippingElementView(SegmentElement element);
        protected abstract bool IsSkippingElement(SegmentElement element);

        public string Text { get; protected set; }
        public Language SegmentLanguage { get; private set; }

        protected SegmentView(List<SegmentElement> elements, CultureInfo culture, Language segmentLanguage, bool caseSensitive, TagValueType tagValueType = TagValueType.MainValue)
        {
            _tagValueType = tagValueType;
            _elements = elements ?? new List<SegmentElement>();
            var innerculture = culture ?? CultureInfo.InvariantCulture;

            var builder = new StringBuilder();
            var start = 0;
            foreach (var element in _elements.Where(e => e != null))
            {
                var text = element.GetText(TagMode.Long) ?? string.Empty;
                string changedText;
                if (IsSkippingElement(element))
                {
                    changedText = GetSkippingElementView(element) ?? string.Empty;
                    // start advances by the long-form length, not the view length.
                    _skippingRanges.Add(new SkippingViewRange(start, text.Length, changedText.Length));
                }
                else
                {
                    changedText = text;
                }
                start += text.Length;
                // Lowercasing uses the given culture, or the invariant one when none is given.
                builder.Append(caseSensitive ? changedText : changedText.ToLower(innerculture));
            }

            Text = builder.ToString();
            SegmentLanguage = segmentLanguage;
        }

        #region Interface Implementations

        /// <summary>
        /// Each match becomes one SegmentRange, which may span several elements.
        /// </summary>
        public List<SegmentRange> GetRanges(Regex regex)
        {
            return GetMatches(regex).Select(x => GetRange(x.Index, x.Length)).ToList();
        }

        public List<SegmentRange> GetRanges(string word, bool wholeWord, bool normalizeSpaces, bool removeMultipleSpaces)
        {
            var pattern = normalizeSpaces ? word.NormalizedSpaces() : word;
            pattern = wholeWord ? pattern : Regex.Escape(pattern);
            if (removeMultipleSpaces) // this is needed for lookbehind and lookahed, removing multiple spaces and allowing for \s+ in order for them to match if spaces are multiple
            {
                pattern = RegexUtils.Characters.MultipleSpaces.Replace(pattern, x => x.Value[0].ToString());
                pattern = Regex.Replace(pattern, @"\\\s", @"\s+");
            }
            var regex = wholeWord ? RegexUtils.Text.GetWholeWordRegex(pattern) : LazyRegex.Get(pattern);
            return GetRanges(regex, normalizeSpaces);
        }

        public List<SegmentRangeMatch> GetRangeMatches(Regex regex)
        {
            return GetMatches(regex).Select(x => new SegmentRangeMatch(GetRange(x.Index, x.Length), x.Value)).ToList();
        }

        public SegmentRange GetRange(int start)
        {
            // Covers everything from start to the end of Text.
            return GetRange(start, Text.Length - start);
        }

        public List<string> GetMatchesValues(Regex regex)
        {
            return GetMatches(regex).Select(x => x.Value).ToList();
        }

        public virtual SegmentRange GetRange(int start, int length)
        {
            var startIndex = 0;
            // startIndex is shared, so converting the end continues from the skipping ranges
            // already applied to the start; the end is the last included position.
            var startExclusive = ApplyMissingRanges(start, ref startIndex);
            var endExclusive = ApplyMissingRanges(startExclusive + length - 1, ref startIndex);
            var ranges = CreateElementsRanges(startExclusive, endExclusive);
            return new SegmentRange(ranges.ToList());
        }

        public List<Match> GetMatches(Regex regex)
        {
            // Zero-length matches are dropped, so patterns that can match nothing produce no empty
            // ranges.
            return regex.Matches(Text).OfType<Match>().Where(m => !string.IsNullOrEmpty(m.Value)).ToList();
        }

        #endregion

        #region Private methods

        private int ApplyMissingRanges(int indexRange, ref int startIndex)
        {
            // Example: take "ab", a tag with 5 long-form characters shown as 1 marker, and "cd".
            // View offset 3 ("c") passes the tag's entry at 2 and becomes 3 + 4 = 7, the "c" in
            // the long-form text.
            while (startIndex < _skippingRanges.Count && _skippingRanges[startIndex].Start <= indexRange)
            {
                indexRange += _skippingRanges[startIndex].ActualLength - _skippingRanges[startIndex].ViewLength;
                startIndex++;
            }

            return indexRange;
        }

        private IEnumerable<ElementRange> CreateElementsRanges(int start, int end)
        {
            var index = 0;
            foreach (var segmentElement in _elements)
            {
                var length = segmentElement.GetText(TagMode.Long).Length;
                // Example: with element spans 0..1, 2..6 and 7..8 and a range 1..7, this yields
                // 1..1 in the first, 0..4 in the second and 0..0 in the third, all ends inclusive.
                var inclusiveOverlapStart = Math.Max(index, start);
                var inclusiveOverlapEnd = Math.Min(index + length - 1, end);
                if (inclusiveOverlapStart <= inclusiveOverlapEnd)
                {
                    yield return new ElementRange(segmentElement, inclusiveOverlapStart - index, inclusiveOverlapEnd - index);
                }
                index += length;
            }
        }

        private List<SegmentRange> GetRanges(Regex regex, bool normalizeSpaces)
        {
            var segmentText = normalizeSpaces ? Text.NormalizedSpaces() : Text;
            return regex.Matches(segmentText).OfType<Match>().Where(m => !string.IsNullOrEmpty(m.Value)).Select(x => GetRange(x.Index, x.Length)).ToList();
        }

        #endregion
    }
}
