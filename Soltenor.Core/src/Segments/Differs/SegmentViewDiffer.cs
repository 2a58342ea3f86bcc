/*
 * Highlights where a changed segment view differs from the original view, first by words and then
 * by characters inside substituted words. Both texts are tokenized with the changed view's
 * language and aligned with VagnerFisherDiff. Tokens present on one side only become whole ranges.
 * Each paired substitution is diffed character by character, with its ranges shifted to the word's
 * position. GetRanges turns token indexes into view ranges and merges adjacent indexes into one
 * range.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Segments.Views;
using Soltenor.Core.Services;
using Soltenor.Utilities.Algorithms.VagnerFisher;
using Soltenor.Utilities.Languages;

namespace Soltenor.Core.Segments.Differs
{
    public class SegmentViewDiffer : ISegmentViewDiffer
    {
        private readonly ITokenizationService _tokenizationService;
        private readonly ISegmentView _originalView;
        private readonly Language _originalViewLanguage;

        public SegmentViewDiffer(ISegmentView originalView, Language originalViewLanguage, ITokenizationService tokenizationService)
        {
            _originalView = originalView;
            _originalViewLanguage = originalViewLanguage;
            _tokenizationService = tokenizationService;
        }

        public ViewDifferences GetDifferences(ISegmentView changedView, Language changedViewLanguage)
        {
           return GetDifferences(changedView, changedViewLanguage, true);
        }

        public List<SegmentRange> GetChangedHighlighting(ISegmentView changedView, Language changedViewLanguage)
        {
            // Passing false skips all work on the original view, so only Changed is filled.
            return GetDifferences(changedView, changedViewLanguage, false).Changed;
        }

        private ViewDifferences GetDifferences(ISegmentView changedView, Language changedViewLanguage, bool highlightOriginal)
        {
            var originalTokens = _tokenizationService.Tokenize(changedViewLanguage, _originalView.Text, false);
            var changedTokens = _tokenizationService.Tokenize(changedViewLanguage, changedView.Text, false);

            var wordsDiff = new VagnerFisherDiff<string>(originalTokens.Select(x=>x.Text), changedTokens.Select(x=>x.Text));

            var originalRanges = highlightOriginal ? GetRanges(_originalView,
                wordsDiff.FirstSequence,
                wordsDiff.FirstExcessIndicies, 0) : new List<SegmentRange>();
            var changedRanges = GetRanges(changedView, wordsDiff.SecondSequence,
                wordsDiff.SecondExcessIndicies, 0);

            // Marked indexes that are not excess are substituted tokens; the loop pairs the i-th
            // one on each side, so both lists must line up one to one.
            var ignoredFirstIndexes = wordsDiff.FirstMarkedIndicies.Except(wordsDiff.FirstExcessIndicies).ToList();
            var ignoredSecondIndexes = wordsDiff.SecondMarkedIndicies.Except(wordsDiff.SecondExcessIndicies).ToList();
            for (var i = 0; i < ignoredFirstIndexes.Count; i++)
            {
                var firstWord = wordsDiff.FirstSequence[ignoredFirstIndexes[i]];
                var secondWord = wordsDiff.SecondSequence[ignoredSecondIndexes[i]];

                var charDiff = new VagnerFisherDiff<char>(firstWord, secondWord);
                if (highlightOriginal)
                {
                    // Character ranges are relative to the word, so the word's start in the text
                    // is added.
                    var wordOffset = GetWordOffset(ignoredFirstIndexes[i], wordsDiff.FirstSequence);
                    originalRanges.AddRange(GetRanges(_originalView, charDiff.FirstSequence.Select(x => x.ToString()).ToList(),
                    charDiff.FirstMarkedIndicies, wordOffset));

                }
                var offset = GetWordOffset(ignoredSecondIndexes[i], wordsDiff.SecondSequence);
                changedRanges.AddRange(GetRanges(changedView, charDiff.SecondSequence.Select(x => x.ToString()).ToList(),
                    charDiff.SecondMarkedIndicies, offset));
            }

            return new ViewDifferences
            {
                Original = originalRanges,
                Changed = changedRanges
            };
        }


        /// <summary>
        /// Positions are sums of preceding token lengths, so they match the view text only if the
        /// tokens join back into it without gaps. For example, tokens "ab", " ", "cd", "e" with
        /// marked 3 and 2 sort to 2, 3 and merge into one range at offset+3 with length 3.
        /// </summary>
        private static List<SegmentRange> GetRanges(ISegmentView view, List<string> words, List<int> markedWordIndexes,
            int offset)
        {
            var markedIndexes = markedWordIndexes.OrderBy(x => x).ToList();
            var ranges = new List<SegmentRange>();
            for (var i = 0; i < markedIndexes.Count;)
            {
                var markedIndex = markedIndexes[i];
                var rangeStart = words.Where((x, y) => y < markedIndex).Sum(x => x.Length);
                var rangeLength = words[markedIndex].Length;
                i++;
                // Extends the range while indexes stay consecutive; the first gap breaks out, and
                // the outer loop starts a new range from that index.
                for (; i < markedIndexes.Count; i++)
                {
                    if (markedIndexes[i - 1] + 1 ==
                        markedIndexes[i])
                    {
                        rangeLength += words[markedIndexes[i]].Length;
                    }
                    else break;
                }
        

                ranges.Add(view.GetRange(offset + rangeStart, rangeLength));
            }
            return ranges;
        }

        /// <summary>
        /// Returns the summed length of tokens before wordIndex, the same start that GetRanges
        /// computes.
        /// </summary>
        private static int GetWordOffset(int wordIndex, List<string> words)
        {
            var offset = 0;
            for (var i = 0; i < wordIndex; i++)
            {
                offset += words[i].Length;
            }
            return offset;
        }
    }
}
