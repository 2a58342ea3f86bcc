/*
 * Copies an updated unit's target text into the original unit's target while keeping the
 * original's tags and, depending on the flag, its numbers. The updated target is flattened to text
 * with one marker for each non-text element and one for each number match. The loop then rebuilds
 * elements, turning tag markers into the original's tags in order and number markers into the
 * chosen numbers in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Core.Segments.Fixers
{
    public class SmartConsistencyFixer : IConsistencyFixer
    {
        private static readonly string _numberMarker = "❍";
        private const string TagMarker = "\uFDD0";
        private readonly bool _ignoreNumbers;

        public SmartConsistencyFixer(bool ignoreNumbers)
        {
            _ignoreNumbers = ignoreNumbers;
        }

        public void Fix(ITranslationUnit original, ITranslationUnit updated)
        {
            // With the flag set, the numbers come from the original target, so the original's
            // numbers survive; otherwise the updated target's own numbers are put back.
            var originalNumbers = _ignoreNumbers
                ? original.Target.Views.PreserveTags.GetMatchesValues(RegexUtils.Numbers.FuzzyRealNumber)
                : updated.Target.Views.PreserveTags.GetMatchesValues(RegexUtils.Numbers.FuzzyRealNumber);
            var originalTags = original.Target.GetAllElements().OfType<TagSegmentElement>().ToList();
            var text = RegexUtils.Numbers.FuzzyRealNumber.Replace(CreateUpdatedText(updated), _numberMarker);
            // Original tags are placed in order where the updated unit has tags, between the
            // copied text runs; any tags left over are added at the end.
            var fixedElements = new List<SegmentElement>();
            var tagIndex = 0;

            var index = 0;
            var i = 0;
            var sb = new StringBuilder();
            while (i < text.Length)
            {
                var c = text[i].ToString();
                if (c == TagMarker)
                {
                    if (sb.Length != 0)
                    {
                        fixedElements.Add(new TextSegmentElement(sb.ToString()));
                        sb.Clear();
                    }

                    // Tag markers beyond the original's tag count are dropped.
                    if (tagIndex < originalTags.Count)
                    {
                        fixedElements.Add(originalTags[tagIndex++].Clone());
                    }

                    i++;
                    continue;
                }

                if (c == _numberMarker)
                {
                    // When the list runs out, GetNumber returns null and Append adds nothing, so
                    // that number disappears. Example: updated "Pay 5 now" with original numbers
                    // ["7"] gives "Pay 7 now".
                    sb.Append(GetNumber(originalNumbers, index));
                    index++;
                    i++;
                    continue;
                }

                sb.Append(text[i++]);
            }

            if (sb.Length != 0)
            {
                fixedElements.Add(new TextSegmentElement(sb.ToString()));
            }

            while (tagIndex < originalTags.Count)
            {
                fixedElements.Add(originalTags[tagIndex++].Clone());
            }

            original.Target.Update(fixedElements);
        }

        private static string CreateUpdatedText(ITranslationUnit unit)
        {
            var sb = new StringBuilder();
            // Adjacent text elements merge into a single run here.
            foreach (var element in unit.Target.GetAllElements())
            {
                sb.Append(element is TextSegmentElement ? element.Text : TagMarker);
            }

            return sb.ToString();
        }

        private static string GetNumber(List<string> originalNumbers, int index)
        {
            if (originalNumbers.Count <= index)
            {
                return null;
            }

            return originalNumbers[index];
        }
    }
}
