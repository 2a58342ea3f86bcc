/*
 * Compares the final punctuation of a unit's source and target, read with tags omitted, and yields
 * at most one error per unit. The constructor caches the two language names and the target culture
 * settings. It also builds the end-punctuation regex, passing brackets to it only when the
 * quotes-and-braces option is on. RecheckTu takes the first regex match on each side and picks one
 * of three cases: punctuation only in the source, only in the target, or on both sides but not
 * equivalent. Each candidate goes through the custom ignore service; ignored ones are dropped, and
 * those marked as no error are still returned but flagged as auto-ignored. A fixer is attached
 * only when the target is editable.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.SpecificSettings.CultureDependent;
using Soltenor.Core.AppSettings.SpecificSettings.Formals;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Fixers;
using Soltenor.Formal.Common;
using Soltenor.Utilities.Regexes;
using Soltenor.Utilities.Texts;

namespace Soltenor.Formal.Checks.PunctuationAndSpaces
{
    class EndSegmentPunctuationCheck : BaseCheck
    {
        private readonly ICustomIgnoresService _customIgnoresService;
        private readonly string _sourceLanguage;
        private readonly string _targetLanguage;
        private readonly Regex _endPunctuationRegex;
        /// <summary>
        /// Mirrors the quotes-and-braces option; when true, trailing brackets are stripped from the
        /// target text before its last character is compared, so a closing bracket does not hide
        /// the punctuation before it.
        /// </summary>
        private readonly bool _ignoredBrackets;
        private readonly CultureSpecificSettings _targetSpecificSettings;

        public EndSegmentPunctuationCheck(CheckCriteria criteria, ISettingsContainer settings, ICustomIgnoresService customIgnoresService)
        {
            _customIgnoresService = customIgnoresService;
            _sourceLanguage = criteria.Languages.Source.EnglishName;
            _targetLanguage = criteria.Languages.Target.EnglishName;
            _targetSpecificSettings = settings.GetCultureSettings(criteria.Languages.Target);

            PunctuationSettings punctuationSettings = settings.Formal.Punctuations;
            _ignoredBrackets = punctuationSettings.IgnoreQuotesAndBraces.Value;

            char[] ignoredCharacters = punctuationSettings.IgnoreQuotesAndBraces.Value ? Characters.Brackets : new char[0];
            _endPunctuationRegex = RegexUtils.Text.GetEndPunctuation(ignoredCharacters);
        }

        protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
        {
            // Only the first match on each side is used; FirstOrDefault gives null when a side has
            // no end punctuation, and the null checks below choose the branch.
            SegmentRangeMatch sourceEnd = unit.Source.Views.OmitTags.GetRangeMatches(_endPunctuationRegex).FirstOrDefault();
            SegmentRangeMatch targetEnd = unit.Target.Views.OmitTags.GetRangeMatches(_endPunctuationRegex).FirstOrDefault();

            if (sourceEnd != null && targetEnd is null)
            {
                // The last text element of the target is where a missing character would be added;
                // tag elements are skipped. If the target has no text element, no error is raised.
                SegmentElement segmentElement = unit.Target.GetAllElements().LastOrDefault(x => x is TextSegmentElement);
                if (segmentElement != null)
                {
                    // Trailing whitespace is trimmed first and then brackets, so "Hello.) "
                    // becomes "Hello.)" and then "Hello.", whose last character '.' is compared.
                    string segmentValue = segmentElement.Text.TrimEnd();
                    if (_ignoredBrackets)
                    {
                        segmentValue = segmentValue.TrimEnd(Characters.Brackets);
                    }

                    // Equivalents of the source's first end character for the target language. If
                    // EmptyCharacter is among them, the target may end without punctuation and no
                    // error is raised. On an empty trimmed value, LastOrDefault gives '\0'.
                    List<char> sourceEquivalents = EquivalentCharactersUtility.GetEquivalents(sourceEnd.Value[0], _sourceLanguage, _targetLanguage);
                    if (!sourceEquivalents.Contains(EquivalentCharactersUtility.EmptyCharacter) &&
                        !sourceEquivalents.Contains(segmentValue.LastOrDefault()))
                    {
                        // The range is built from the element and the trimmed length, so it points
                        // past the last kept character rather than past any whitespace or brackets
                        // that were trimmed off.
                        SegmentRange segmentEnd = new SegmentRange(new ElementRange(segmentElement, segmentValue.Length));
                        IgnoreResult ignoreEnd = _customIgnoresService.ShouldBeIgnored(unit, ErrorKind.Formal.Punctuations.MissingEndPunctuationCharactersInTarget, null, segmentEnd);
                        if (!ignoreEnd.IsIgnored)
                        {
                            // The first equivalent is the character that gets inserted.
                            AddTextFixer missingCharFixer = new AddTextFixer(unit.Target, segmentEnd, sourceEquivalents.First().ToString());
                            CommonError checkError = unit.Target.IsEditable
                                ? CheckErrorFactory.CreateFixable(ErrorKind.Formal.Punctuations.MissingEndPunctuationCharactersInTarget, unit, null, null, missingCharFixer)
                                : CheckErrorFactory.CreateCommon(ErrorKind.Formal.Punctuations.MissingEndPunctuationCharactersInTarget, unit, null, null);
                            if (ignoreEnd.ShouldMarkAsNoError)
                            {
                                checkError.SetAutoIgnored(ignoreEnd.MatchedRuleName);
                            }
                            yield return checkError;
                        }
                    }
                }
            }
            else if (sourceEnd is null && targetEnd != null)
            {
                // Only the first equivalent is tested here, unlike the Contains test in the first
                // branch. Punctuation whose first source-language equivalent is EmptyCharacter may
                // appear in the target alone.
                if (EquivalentCharactersUtility.GetEquivalents(targetEnd.Value[0], _targetLanguage, _sourceLanguage).First() != EquivalentCharactersUtility.EmptyCharacter)
                {
                    IgnoreResult ignoreEnd = _customIgnoresService.ShouldBeIgnored(unit, ErrorKind.Formal.Punctuations.MissingEndPunctuationCharactersInSource, null, targetEnd);
                    if (!ignoreEnd.IsIgnored)
                    {
                        // The fix removes the target's end punctuation rather than adding any to
                        // the source.
                        RemoveTextFixer removeFixer = new RemoveTextFixer(unit.Target, targetEnd);
                        CommonError checkError = unit.Target.IsEditable
                            ? CheckErrorFactory.CreateFixable(ErrorKind.Formal.Punctuations.MissingEndPunctuationCharactersInSource, unit, null, new List<SegmentRange> { targetEnd }, removeFixer)
                            : CheckErrorFactory.CreateCommon(ErrorKind.Formal.Punctuations.MissingEndPunctuationCharactersInSource, unit, null, new List<SegmentRange> { targetEnd });
                        if (ignoreEnd.ShouldMarkAsNoError)
                        {
                            checkError.SetAutoIgnored(ignoreEnd.MatchedRuleName);
                        }
                        yield return checkError;
                    }
                }
            }
            else if (sourceEnd != null && targetEnd != null &&
                !EquivalentCharactersUtility.IsEquivalent(sourceEnd.Value[0], targetEnd.Value[0], _sourceLanguage, _targetLanguage) &&
                !IsCorrectQuote(targetEnd))
            {
                // If the main equivalent is EmptyCharacter, the replacement text is empty, so the
                // fixer deletes the target's end punctuation instead of swapping it.
                char mainEquivalent = EquivalentCharactersUtility.GetEquivalents(sourceEnd.Value[0], _sourceLanguage, _targetLanguage).First();
                string replacingText = mainEquivalent != EquivalentCharactersUtility.EmptyCharacter ? mainEquivalent.ToString() : string.Empty;
                ReplaceTextFixer replaceFixer = new ReplaceTextFixer(unit.Target, targetEnd, replacingText);

                // The same character on both sides that still fails the language-pair equivalence
                // test is reported as wrong end punctuation. Any other pair is reported as not
                // equal and carries both ranges.
                if (sourceEnd.Value[0] == targetEnd.Value[0])
                {
                    IgnoreResult ignoreEnd = _customIgnoresService.ShouldBeIgnored(unit, ErrorKind.Formal.Punctuations.WrongEndPunctuation, null, targetEnd);
                    if (!ignoreEnd.IsIgnored)
                    {
                        CommonError checkError = unit.Target.IsEditable
                            ? CheckErrorFactory.CreateFixable(ErrorKind.Formal.Punctuations.WrongEndPunctuation, unit, null, new List<SegmentRange> { targetEnd }, replaceFixer)
                            : CheckErrorFactory.CreateCommon(ErrorKind.Formal.Punctuations.WrongEndPunctuation, unit, null, new List<SegmentRange> { targetEnd });
                        if (ignoreEnd.ShouldMarkAsNoError)
                        {
                            checkError.SetAutoIgnored(ignoreEnd.MatchedRuleName);
                        }
                        yield return checkError;
                    }
                }
                else
                {
                    IgnoreResult ignore = _customIgnoresService.ShouldBeIgnored(unit, ErrorKind.Formal.Punctuations.NotEqualPunctuationCharacters, sourceEnd, targetEnd);
                    if (!ignore.IsIgnored)
                    {
                        CommonError checkError = unit.Target.IsEditable
                            ? CheckErrorFactory.CreateFixable(ErrorKind.Formal.Punctuations.NotEqualPunctuationCharacters, unit, new List<SegmentRange> { sourceEnd }, new List<SegmentRange> { targetEnd }, replaceFixer)
                            : CheckErrorFactory.CreateCommon(ErrorKind.Formal.Punctuations.NotEqualPunctuationCharacters, unit, new List<SegmentRange> { sourceEnd }, new List<SegmentRange> { targetEnd });
                        if (ignore.ShouldMarkAsNoError)
                        {
                            checkError.SetAutoIgnored(ignore.MatchedRuleName);
                        }
                        yield return checkError;
                    }
                }
            }
        }

        /// <summary>
        /// A target quotation mark counts as correct when its first character is an initial or
        /// final quote configured for the target culture. This keeps culture-specific closing
        /// quotes from being reported as a mismatch.
        /// </summary>
        private bool IsCorrectQuote(SegmentRangeMatch targetEnd)
        {
            return RegexUtils.Characters.QuotationMarkRegex.IsMatch(targetEnd.Value) &&
                _targetSpecificSettings.QuotesApostrophes.Quotes.Value.Any(v => v.Final == targetEnd.Value[0] || v.Initial == targetEnd.Value[0]);
        }
    }
}
