/*
 * Flags a translation unit when the first letter of the target, with tags omitted, differs in
 * capitalization from the first letter of the source. The exported factory is active only while
 * its setting is on, and it gives each check the shared custom-ignores service. The check asks
 * that service whether the mismatch should be dropped or auto-ignored. It then builds a single
 * error that replaces the target letter with the matching case, and the error is fixable only when
 * the target can be edited.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Fixers;
using Soltenor.Core.Segments.Views;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.LetterCase;

/// <summary>
/// Exported as an ICheckFactory so the composition container can discover it; the importing
/// constructor supplies settings and the ignore service.
/// </summary>
[Export(typeof(ICheckFactory))]
internal class InitialCapitalizationCheckFactory : CommonCheckFactory
{
    private readonly ICustomIgnoresService _customIgnoresService;

    public override bool IsActive => Settings.Formal.LetterCase.IsInitial.Value;

    [ImportingConstructor]
    public InitialCapitalizationCheckFactory(IAppSettingsService settingsService, ICustomIgnoresService customIgnoresService) : base(settingsService)
    {
        _customIgnoresService = customIgnoresService;
    }

    public override ICheck CreateCheck(CheckCriteria criteria)
    {
        return new InitialCapitalizationCheck(_customIgnoresService);
    }

    /// <summary>
    /// Declares the single error kind that the checks created here can report.
    /// </summary>
    public override IReadOnlyList<Guid> GetProducedErrorKindIds() =>
        new[] { ErrorKind.Formal.LetterCase.DifferentCapitalization.Id };
}

internal class InitialCapitalizationCheck : BaseCheck
{
    private readonly ICustomIgnoresService _customIgnoresService;

    public InitialCapitalizationCheck(ICustomIgnoresService customIgnoresService)
    {
        _customIgnoresService = customIgnoresService;
    }

    /// <summary>
    /// Yields at most one error. The error also carries the full lists of first-letter matches for
    /// source and target, not only the first letter of each.
    /// </summary>
    protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
    {
        var sourceRanges = unit.Source.Views.OmitTags.GetRangeMatches(RegexUtils.Text.FirstLetter);
        var targetRanges = unit.Target.Views.OmitTags.GetRangeMatches(RegexUtils.Text.FirstLetter);
        var sLetter = sourceRanges.FirstOrDefault();
        var tLetter = targetRanges.FirstOrDefault();
        // True when the target has no letter, or when its first letter does not match
        // NonCapitalizingLetter; a letter that does match suppresses the check entirely.
        var notExcludedLetter = tLetter == null || !RegexUtils.Text.NonCapitalizingLetter.IsMatch(tLetter.Value);
        var sRanges = sourceRanges.ToList<SegmentRange>();
        var tRanges = targetRanges.ToList<SegmentRange>();
        var customRuleApplied = false;
        string? ruleName = null;

        // Both sides need a letter. A source or target with no letters produces nothing.
        if (notExcludedLetter && sLetter != null && tLetter != null && sLetter.Value.IsCaps() != tLetter.Value.IsCaps())
        {
            var ignore = _customIgnoresService.ShouldBeIgnored(unit, ErrorKind.Formal.LetterCase.DifferentCapitalization,
                sRanges.FirstOrDefault(), tRanges.FirstOrDefault());
            // A rule that marks the mismatch as no error still lets the error through below, but
            // the error is flagged as auto-ignored under the matched rule name.
            if (ignore.ShouldMarkAsNoError)
            {
                customRuleApplied = true;
                ruleName = ruleName ?? ignore.MatchedRuleName;
            }

            // A fully ignored mismatch yields nothing at all.
            if (!ignore.IsIgnored)
            {
                // The case follows the source letter: a source starting "Hello" with a target
                // starting "bonjour" gives the fix "B" for the target letter.
                var fix = sLetter.Value.IsCaps() ? tLetter.Value.ToUpper() : tLetter.Value.ToLower();
                var fixer = new ReplaceTextFixer(unit.Target, tLetter, fix);
                var error = unit.Target.IsEditable
                    ? CheckErrorFactory.CreateFixable(ErrorKind.Formal.LetterCase.DifferentCapitalization, unit, sRanges, tRanges, fixer)
                    : CheckErrorFactory.CreateCommon(ErrorKind.Formal.LetterCase.DifferentCapitalization, unit, sRanges, tRanges);
                if (customRuleApplied)
                {
                    error.SetAutoIgnored(ruleName);
                }
                yield return error;
            }
        }
    }
}
