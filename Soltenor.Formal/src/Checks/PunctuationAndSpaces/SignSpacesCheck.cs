/*
 * Checks the spacing around signs in the target, in the same way as the punctuation check, but it
 * reads the Signs culture settings and reports the sign error kinds. A checker is created only for
 * a setting that is not empty. No abbreviation or URL exclusions are collected. The no-space
 * checkers get null instead of an exclusion pattern, and the number-sign exception is not passed.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.AppSettings.SpecificSettings.CultureDependent;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Segments;
using Soltenor.Formal.Checks.PunctuationAndSpaces.SpaceCheckers;

namespace Soltenor.Formal.Checks.PunctuationAndSpaces
{
    internal class SignSpacesCheck : BaseCheck
    {
        private readonly ISpaceChecker[] _checkers;

        public SignSpacesCheck(CultureSpecificSettings settings, ICustomIgnoresService customIgnoresService)
        {
            _checkers = GetCheckers(settings, customIgnoresService).ToArray();
        }

        protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
        {
            // An empty exclusion list means every regex match is kept, unless the custom ignores
            // service filters it out.
            return _checkers.SelectMany(x => x.Check(unit, new List<System.Text.RegularExpressions.Match>()));
        }

        private static IEnumerable<ISpaceChecker> GetCheckers(CultureSpecificSettings settings, ICustomIgnoresService customIgnoresService)
        {
            if (!string.IsNullOrEmpty(settings.Signs.SpacingBefore.Value))
            {
                yield return new SpaceBeforeChecker(ErrorKind.Formal.Punctuations.MissingSpaceBeforeSign, settings.Signs.SpacingBefore.Value, customIgnoresService);
            }

            if (!string.IsNullOrEmpty(settings.Signs.SpacingNoBefore.Value))
            {
                // A null exclusion value means the regex helper receives no pattern of exceptions
                // for this checker.
                yield return new NoSpaceBeforeChecker(ErrorKind.Formal.Punctuations.IncorrectSpaceBeforeSign, settings.Signs.SpacingNoBefore.Value, null, customIgnoresService);
            }

            if (!string.IsNullOrEmpty(settings.Signs.SpacingAfter.Value))
            {
                yield return new SpaceAfterChecker(ErrorKind.Formal.Punctuations.MissingSpaceAfterSign, settings.Signs.SpacingAfter.Value, customIgnoresService);
            }

            if (!string.IsNullOrEmpty(settings.Signs.SpacingNoAfter.Value))
            {
                yield return new NoSpaceAfterChecker(ErrorKind.Formal.Punctuations.IncorrectSpaceAfterSign, settings.Signs.SpacingNoAfter.Value, null, customIgnoresService);
            }

            if (!string.IsNullOrEmpty(settings.Signs.HardSpacingBefore.Value))
            {
                yield return new HardSpaceBeforeChecker(ErrorKind.Formal.Punctuations.RequiredHardSpaceBeforeSign, settings.Signs.HardSpacingBefore.Value, customIgnoresService);
            }

            if (!string.IsNullOrEmpty(settings.Signs.HardSpacingAfter.Value))
            {
                yield return new HardSpaceAfterChecker(ErrorKind.Formal.Punctuations.RequiredHardSpaceAfterSign, settings.Signs.HardSpacingAfter.Value, customIgnoresService);
            }
        }
    }
}
