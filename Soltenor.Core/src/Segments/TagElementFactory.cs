/*
 * Turns raw segment text into an ordered list of text and tag elements. The factory finds every
 * tag match, then emits the text before each tag, followed by the tag itself. Any remaining text
 * comes last. Empty stretches of text produce no element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Soltenor.Core.Domain.Enums;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Core.Segments
{
    public static class TagElementFactory
    {
        public static IEnumerable<SegmentElement> CreateElements(string segmentText)
        {
            if (string.IsNullOrEmpty(segmentText))
            {
                return Enumerable.Empty<SegmentElement>();
            }

            //helps to unify output of segment views
            segmentText = segmentText.Replace("\r\n", "\n").Replace("\n", Environment.NewLine);

            var matches = RegexUtils.Tags.AllTagsRegex.Matches(segmentText).OfType<Match>()
                                       .OrderBy(m => m.Index).ToList();

            var elements = new List<SegmentElement>();

            var nextIndex = 0; //start from the begining of the segment text

            foreach (var match in matches)
            {
                // This is the text between the end of the previous tag and this match. It is empty
                // when two tags sit next to each other.
                var plainText = segmentText.Substring(nextIndex, match.Index - nextIndex);

                if (!String.IsNullOrEmpty(plainText))
                {
                    elements.Add(SegmentElementFactory.CreateText(plainText));
                }

                elements.Add(ProcessTag(match.Value));

                // Moves past the text and the tag. For "a<b/>c", the match at index 1 has length
                // 4, so nextIndex becomes 5 and the last text is "c".
                nextIndex += plainText.Length + match.Length;
            }

            var lastPlaintText = matches.Any() ? segmentText.Substring(nextIndex) : segmentText;

            if (!string.IsNullOrEmpty(lastPlaintText))
            {
                elements.Add(SegmentElementFactory.CreateText(lastPlaintText));
            }

            return elements;
        }

        private static SegmentElement ProcessTag(string rawTag)
        {
            var kind = GetTagKind(rawTag);

            // The short display text comes from ShortTagTextRegex. When that regex finds no match,
            // the text is an empty string.
            return SegmentElementFactory.CreateTag(RegexUtils.Tags.ShortTagTextRegex.Match(rawTag).Value, rawTag, rawTag, kind);
        }

        /// <summary>
        /// The check order matters: a tag starting with "&lt;/" counts as End even if it also ends
        /// with "/&gt;".
        /// </summary>
        private static TagKind GetTagKind(string rawTag)
        {
            if (rawTag.StartsWith("</"))
            {
                return TagKind.End;
            }
            if (rawTag.EndsWith("/>"))
            {
                return TagKind.Standalone;                
            }
            return TagKind.Start;
        }
    }
}
