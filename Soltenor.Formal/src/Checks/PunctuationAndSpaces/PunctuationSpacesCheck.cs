/*
 * Checks the spacing around punctuation in a unit's target text by running up to six space
 * checkers, each built from one culture setting string. A setting that is null or empty adds no
 * checker. For each unit, regex matches of the configured abbreviations and of the URL patterns
 * are found in the target's tag-free text and handed to every checker as exclusions, so spacing
 * inside them is not reported. The errors of all checkers are returned one after another, in the
 * order the checkers were built.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.AppSettings.SpecificSettings.CultureDependent;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Segments;
using Soltenor.Formal.Checks.PunctuationAndSpaces.SpaceCheckers;
using Soltenor.Utilities.Regexes;
using System.Text.RegularExpressions;

namespace Soltenor.Formal.Checks.PunctuationAndSpaces
{
    internal class PunctuationSpacesCheck : BaseCheck
    {
        /// <summary>
        /// Regex fragment given only to the no-space-after checker, together with the
        /// SpacingNoAfter characters; each alternative must stand at the start of the text or after
        /// whitespace. SignSpacesCheck passes null in the same place.
        /// </summary>
        private const string NoSpaceAfterExclusion = @"(^|\s)(po|a mo|da|di|fa|sta|be|te|to|marc|va|ve|dell)";

        /// <summary>
        /// Built once per check instance; the array order follows the yield order in GetCheckers,
        /// which fixes the order of the reported errors.
        /// </summary>
        private readonly ISpaceChecker[] _checkers;

        /// <summary>
        /// Read once at construction; each entry becomes a start-of-word regex in RecheckTu.
        /// </summary>
        private readonly List<string> _abbreviations;

        public PunctuationSpacesCheck(CultureSpecificSettings settings, ICustomIgnoresService customIgnoresService)
        {
            _abbreviations = settings.Punctuations.Abbreviations.Value;
            _checkers = GetCheckers(settings, customIgnoresService).ToArray();
        }

        /// <summary>
        /// Both queries are lazy, so the regexes run only when the lambda below calls ToList, once
        /// for each checker.
        /// </summary>
        protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
        {
            // Exclude abbreviations
            var abbreviationsExclusions = _abbreviations
                .SelectMany(x => RegexUtils.Text.GetStartWordRegex(x).Matches(unit.Target.Views.OmitTags.Text).OfType<Match>());
            // Every URL regex from RegexUtils runs on the same tag-free target text as the
            // abbreviation regexes.
            var urlExlcusions = RegexUtils.Urls.GetAll()
                .SelectMany(x => x.Matches(unit.Target.Views.OmitTags.Text).OfType<Match>());
            return _checkers.SelectMany(
                x => x.Check(
                    unit,
                    abbreviationsExclusions.Union([.. urlExlcusions]).ToList()));
        }

        /// <summary>
        /// Each block adds a checker only when its setting holds characters; only the
        /// no-space-before checker also gets the culture's number sign as its exclusion value.
        /// </summary>
        private static IEnumerable<ISpaceChecker> GetCheckers(CultureSpecificSettings settings, ICustomIgnoresService customIgnoresService)
        {
            if (!string.IsNullOrEmpty(settings.Punctuations.SpacingBefore.Value))
            {
                yield return new SpaceBeforeChecker(ErrorKind.Formal.Punctuations.MissingSpaceBeforePunctuation, settings.Punctuations.SpacingBefore.Value, customIgnoresService);
            }

            if (!string.IsNullOrEmpty(settings.Punctuations.SpacingNoBefore.Value))
            {
                yield return new NoSpaceBeforeChecker(ErrorKind.Formal.Punctuations.IncorrectSpaceBeforePunctuation, settings.Punctuations.SpacingNoBefore.Value, settings.Numbers.NumberSign.Value, customIgnoresService);
            }

            if (!string.IsNullOrEmpty(settings.Punctuations.SpacingAfter.Value))
            {
                yield return new SpaceAfterChecker(ErrorKind.Formal.Punctuations.MissingSpaceAfterPunctuation, settings.Punctuations.SpacingAfter.Value, customIgnoresService);
            }

            if (!string.IsNullOrEmpty(settings.Punctuations.SpacingNoAfter.Value))
            {
                yield return new NoSpaceAfterChecker(ErrorKind.Formal.Punctuations.IncorrectSpaceAfterPunctuation, settings.Punctuations.SpacingNoAfter.Value, NoSpaceAfterExclusion, customIgnoresService);
            }

            if (!string.IsNullOrEmpty(settings.Punctuations.HardSpacingBefore.Value))
            {
                yield return new HardSpaceBeforeChecker(ErrorKind.Formal.Punctuations.RequiredHardSpaceBeforePunctuation, settings.Punctuations.HardSpacingBefore.Value, customIgnoresService);
            }

            if (!string.IsNullOrEmpty(settings.Punctuations.HardSpacingAfter.Value))
            {
                yield return new HardSpaceAfterChecker(ErrorKind.Formal.Punctuations.RequiredHardSpaceAfterPunctuation, settings.Punctuations.HardSpacingAfter.Value, customIgnoresService);
            }
        }
    }
}
