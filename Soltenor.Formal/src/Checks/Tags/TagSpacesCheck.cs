/*
 * Checks spacing around paired tags in the target text. A space is required before each start tag
 * and after each end tag, and none is allowed just inside a tag, after a start tag or before an
 * end tag. Each tag is judged by its neighbouring elements through the IsFirstCharSpace and
 * IsLastCharSpace helpers, which return null when there is nothing to judge. The result-producing
 * helpers turn that null into "no error", because callers only act on a value of true. Errors for
 * missing spaces can insert a space, and errors for extra spaces can remove one, but only when the
 * target is editable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Domain.Enums;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Fixers;
using static Soltenor.Core.Checking.Errors.ErrorKind.Formal;

namespace Soltenor.Formal.Checks.Tags
{
    internal class TagSpacesCheck : BaseCheck
    {
        /// <summary>
        /// Tags whose ShortText matches one of these names exactly are left out of the spacing
        /// check.
        /// </summary>
        protected static readonly string[] IgnoringTags = { "superscript", "subscript", "sub", "sup" };

        /// <summary>
        /// When the element after a tag starts with one of these characters, IsFirstCharSpace
        /// returns null. No space is then required after an end tag, and none is reported after a
        /// start tag.
        /// </summary>
        private static readonly char[] _specialNextCharacters = new[]
        {
            '를', '을', '，', ',', '.', '?', '!', ';', ':', '"', '’', '。', '”'
        };

        protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
        {
            // Only the target is checked; standalone tags are dropped by the default of
            // GetNotIgnoredTags.
            var allTags = GetNotIgnoredTags(unit.Target);

            var startTagsErrors = allTags
                .Where(x => x.Kind == TagKind.Start)
                .SelectMany(x => CheckStartTag(unit, x));

            var endTagsErrors = allTags
                .Where(x => x.Kind == TagKind.End)
                .SelectMany(x => CheckEndTag(unit, x));

            // Union joins both error sequences and drops any entries that are equal under
            // CheckError's default equality.
            return startTagsErrors.Union(endTagsErrors);
        }

        /// <summary>
        /// With ignoreStandaloneTags true, the first filter keeps only non-standalone tags; with
        /// false it keeps every tag, because &amp;&amp; binds tighter than ||.
        /// </summary>
        protected static List<TagSegmentElement> GetNotIgnoredTags(ISegment segment, bool ignoreStandaloneTags = true) =>
            segment.GetAllElements().OfType<TagSegmentElement>()
                .Where(x => ignoreStandaloneTags && x.Kind != TagKind.Standalone || !ignoreStandaloneTags)
                .Where(x => !IgnoringTags.Contains(x.ShortText))
                .ToList();

        private static IEnumerable<CheckError> CheckStartTag(ITranslationUnit unit, TagSegmentElement tag)
        {
            // The index is looked up in the full element list, so that list's neighbours of the
            // tag are what get checked.
            var tagIndex = unit.Target.GetAllElements().IndexOf(tag);
            // A result of null, for example when the tag is the first element, never counts as an
            // error. For "word<b>", the previous element ends in 'd', so NoSpaceBeforeStart is
            // true.
            if (NoSpaceBeforeStart(unit.Target, tagIndex, out var previousElement) == true)
            {
                yield return GetMissingSpaceError(unit, tag, tag,
                    ErrorKind.Formal.Tags.RequiredSpaceBeforeStartTag);
            }

            // For "<b> text", the next element begins with a space, so a redundant-space error is
            // raised on that element's first character.
            if (SpaceAfterStart(unit.Target, tagIndex, out var nextElement) == true)
            {
                yield return GetRedundantSpaceError(unit, nextElement, ErrorKind.Formal.Tags.MustNotBeSpaceAfterStartTag,
                    true);
            }
        }

        private static IEnumerable<CheckError> CheckEndTag(ITranslationUnit unit, TagSegmentElement tag)
        {
            var tagIndex = unit.Target.GetAllElements().IndexOf(tag);
            if (SpaceBeforeEnd(unit.Target, tagIndex, out var previousElement) == true)
            {
                yield return GetRedundantSpaceError(unit, previousElement,
                    ErrorKind.Formal.Tags.MustNotBeSpaceBeforeEndTag, false);
            }

            // When this returns true, nextElement is always non-null, since a null neighbour gives
            // null. GetMissingSpaceError therefore puts the space at index 0 of that element.
            if (NoSpaceAfterEnd(unit.Target, tagIndex, out var nextElement) == true)
            {
                yield return GetMissingSpaceError(unit, nextElement, tag,
                    ErrorKind.Formal.Tags.RequiredSpaceAfterEndTag);
            }
        }

        /// <summary>
        /// The following four helpers return true when the rule is broken, false when it holds, and
        /// null when it cannot be judged. The Not variants invert a non-null answer and pass null
        /// through unchanged.
        /// </summary>
        protected static bool? NoSpaceBeforeStart(ISegment segment, int tagIndex, out SegmentElement previousElement)
        {
            previousElement = tagIndex > 0 ? segment.GetAllElements()[tagIndex - 1] : null;
            var isLastCharSpace = IsLastCharSpace(previousElement);
            return isLastCharSpace == null ? (bool?)null : !isLastCharSpace.Value;
        }

        /// <summary>
        /// Any element after the last one is treated as null, so a start tag at the end of the
        /// segment is never reported.
        /// </summary>
        protected static bool? SpaceAfterStart(ISegment segment, int tagIndex, out SegmentElement nextElement)
        {
            nextElement = tagIndex < segment.GetAllElements().Count - 1 ? segment.GetAllElements()[tagIndex + 1] : null;
            return IsFirstCharSpace(nextElement);
        }

        protected static bool? SpaceBeforeEnd(ISegment segment, int tagIndex, out SegmentElement previousElement)
        {
            previousElement = tagIndex > 0 ? segment.GetAllElements()[tagIndex - 1] : null;
            return IsLastCharSpace(previousElement);
        }

        protected static bool? NoSpaceAfterEnd(ISegment segment, int tagIndex, out SegmentElement nextElement)
        {
            nextElement = tagIndex < segment.GetAllElements().Count - 1 ? segment.GetAllElements()[tagIndex + 1] : null;
            var isFirstCharSpace = IsFirstCharSpace(nextElement);
            return isFirstCharSpace == null ? (bool?)null : !isFirstCharSpace.Value;
        }

        /// <summary>
        /// Returns null for an absent element, empty text, a leading special character, or opening
        /// punctuation or an opening quote. Otherwise it tests the first character for whitespace.
        /// A tag neighbour counts as "not a space" (false).
        /// </summary>
        protected static bool? IsFirstCharSpace(SegmentElement element)
        {
            if (element == null)
            {
                return null;
            }

            const bool requireSpaceBeforePunctuationMarks = false;

            if (element is TextSegmentElement)
            {
                var char1 = element.Text.FirstOrDefault();
                if (char1 == default(char))
                {
                    return null;
                }

                if (_specialNextCharacters.Contains(char1))
                {
                    return null;
                }

                // Because the flag is constant false, opening brackets and opening quotes always
                // suppress the judgement. For "</b>(x)", no space is demanded.
                if (!requireSpaceBeforePunctuationMarks &&
                    (char.GetUnicodeCategory(char1) == System.Globalization.UnicodeCategory.OpenPunctuation ||
                     char.GetUnicodeCategory(char1) == System.Globalization.UnicodeCategory.InitialQuotePunctuation))
                {
                    return null;
                }

                return char.IsWhiteSpace(char1);
            }

            // A value tag with a non-empty Value is judged by the first character of that Value.
            // An empty Value falls through to the tag and null checks below.
            if (element is ValueTagSegmentElement valueElement)
            {
                if (!string.IsNullOrEmpty(valueElement.Value))
                {
                    return char.IsWhiteSpace(valueElement.Value[0]);
                }
            }

            if (element is TagSegmentElement)
            {
                return false;
            }

            return null;
        }

        protected static bool? IsLastCharSpace(SegmentElement element)
        {
            if (element == null)
            {
                return null;
            }

            const bool requireSpaceBeforePunctuationMarks = false;

            if (element is TextSegmentElement)
            {
                // Reversing the text and taking the first item gives the last character, or '\0'
                // for empty text, which then yields null.
                var char1 = element.Text.Reverse().FirstOrDefault();
                if (char1 == default(char))
                {
                    return null;
                }

                // Closing brackets and closing quotes before a tag suppress the judgement, in the
                // same way opening ones do in IsFirstCharSpace.
                if (!requireSpaceBeforePunctuationMarks &&
                    (char.GetUnicodeCategory(char1) == System.Globalization.UnicodeCategory.ClosePunctuation ||
                     char.GetUnicodeCategory(char1) == System.Globalization.UnicodeCategory.FinalQuotePunctuation))
                {
                    return null;
                }

                return char.IsWhiteSpace(char1);
            }

            if (element is ValueTagSegmentElement valueElement)
            {
                if (!string.IsNullOrEmpty(valueElement.Value))
                {
                    return char.IsWhiteSpace(valueElement.Value[valueElement.Value.Length - 1]);
                }
            }

            if (element is TagSegmentElement)
            {
                return false;
            }

            return null;
        }

        /// <summary>
        /// Builds a fix that inserts one space at index 0 of element, or, when element is null, at
        /// the last index of previousElement. The error carries no source or target ranges.
        /// </summary>
        protected static CheckError GetMissingSpaceError(ITranslationUnit unit, SegmentElement element,
            SegmentElement previousElement, CheckErrorKind kind)
        {
            var segmentElement = element ?? previousElement;
            var index = element != null ? 0 : previousElement.Text.Length - 1;

            var fixer = new AddTextFixer(unit.Target, new SegmentRange(new ElementRange(segmentElement, index)), " ");
            return unit.Target.IsEditable
                ? CheckErrorFactory.CreateFixable(kind, unit, null, null, fixer)
                : CheckErrorFactory.CreateCommon(kind, unit, null, null);
        }

        protected static CheckError GetRedundantSpaceError(ITranslationUnit unit, SegmentElement element,
            CheckErrorKind kind, bool leadingSpace)
        {
            // A value tag's space cannot be removed on its own, so the whole tag, from 0 to
            // LongText.Length - 1, is marked and no fixer is attached.
            if (element is ValueTagSegmentElement valueElement)
            {
                var rangesValue = new List<SegmentRange>
                {
                    new SegmentRange(new ElementRange(element, 0,
                        valueElement.LongText.Length - 1))
                };

                return CheckErrorFactory.CreateCommon(kind, unit, null, rangesValue);
            }

            var ranges = GetErrorSpaceRange(element, leadingSpace);
            var fixer = new RemoveTextFixer(unit.Target, ranges);

            return unit.Target.IsEditable
                ? CheckErrorFactory.CreateFixable(kind, unit, null, ranges, fixer)
                : CheckErrorFactory.CreateCommon(kind, unit, null, ranges);
        }

        /// <summary>
        /// Returns the single character to remove, or an empty list when the element is null or has
        /// no text.
        /// </summary>
        private static List<SegmentRange> GetErrorSpaceRange(SegmentElement element, bool leadingSpace)
        {
            if (element == null)
            {
                return new List<SegmentRange>();
            }

            var elementLength = element.Text?.Length ?? 0;
            if (elementLength == 0)
            {
                return new List<SegmentRange>();
            }

            // leadingSpace selects the first character; otherwise the last one is selected. For
            // text "abc " of length 4, the range is 3..3.
            var handle = leadingSpace
                ? new ElementRange(element, 0, 0)
                : new ElementRange(element, elementLength - 1, elementLength - 1);

            return new List<SegmentRange>
            {
                new SegmentRange(handle)
            };
        }
    }
}
