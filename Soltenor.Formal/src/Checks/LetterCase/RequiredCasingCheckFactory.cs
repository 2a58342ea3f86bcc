/*
 * Reports words in the target whose spelling differs from a configured list of required spellings,
 * and offers one fix that rewrites every such occurrence at once. The factory returns a no-op
 * check when the list is empty. Otherwise the check keeps the non-blank entries and searches the
 * tag-free target text for each entry as a whole word. Mismatches that are only part of a longer
 * configured entry are dropped before the error is built.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.SpecificSettings.Formals;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Fixers;
using Soltenor.Core.Segments.Views;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.LetterCase;

[Export(typeof(ICheckFactory))]
internal class RequiredCasingCheckFactory : CommonCheckFactory
{
    public override bool IsActive => Settings.Formal.LetterCase.UseSpecialLetterCases.Value;

    [ImportingConstructor]
    public RequiredCasingCheckFactory(IAppSettingsService settingsService) : base(settingsService)
    {
    }

    public override ICheck CreateCheck(CheckCriteria criteria)
    {
        // An empty list gives EmptyCheck instead of building any regexes.
        if (!Settings.Formal.LetterCase.SpecialLetterCaseList.Value.Any())
        {
            return new EmptyCheck();
        }

        return new RequiredCasingCheck(Settings.Formal.LetterCase);
    }
}

internal class RequiredCasingCheck : BaseCheck
{
    private readonly List<string> _specialCases;

    public RequiredCasingCheck(LetterCaseSettings settings)
    {
        // Blank or whitespace-only entries are dropped here, so they never become whole-word
        // patterns.
        _specialCases = settings.SpecialLetterCaseList.Value.Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
    }

    protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
    {
        var targetView = unit.Target.Views.OmitTags;

        // For each configured spelling, only whole-word matches whose text differs from that
        // spelling are kept. A spelling with no such matches is dropped, so the list holds only
        // spellings with at least one wrong occurrence.
        var incorrectlyCasedWords =
            _specialCases.Select(x => new { Ranges = targetView.GetRangeMatches(RegexUtils.Text.GetWholeWordRegex(x, true)).Where(r => r.Value != x).ToList(), Case = x })
            .Where(x => x.Ranges.Any())
            .ToList();

        if (incorrectlyCasedWords.Any())
        {
            // Iterates over a copy because entries are removed from the list inside the loop.
            foreach (var caseRange in incorrectlyCasedWords.ToList())
            {
                // removing all the top-range case. E.g. if there is both HDMI and HDMI 2.0 then we are interested only in this last one because in first case it' just a part of the longer one
                // and it is recognized as 'HDMI' because '2.0' doesn't bother this regular expression. But actually it's ok in this context; no need to receive this response
                if (incorrectlyCasedWords.Except(new[] { caseRange }).Any(r => r.Case.Contains(caseRange.Case)))
                {
                    incorrectlyCasedWords.Remove(caseRange);
                }
            }
            // All wrong ranges go into one flat list, grouped by spelling in list order.
            var incorrectRanges = incorrectlyCasedWords.SelectMany(x => x.Ranges).ToList<SegmentRange>();
            var properCases = new List<string>();
            // Each spelling is repeated once per range, so the replacement at index i lines up
            // with the range at index i. For example, two ranges for "HDMI" and one for "USB" give
            // the replacements HDMI, HDMI, USB.
            foreach (var caseRange in incorrectlyCasedWords)
            {
                properCases.AddRange(Enumerable.Repeat(caseRange.Case, caseRange.Ranges.Count));
            }

            var fixer = new ReplaceTextFixer(unit.Target, incorrectRanges, properCases);
            // A single error covers every wrong occurrence in the unit. It has no source ranges,
            // because only the target is checked.
            yield return unit.Target.IsEditable
                ? CheckErrorFactory.CreateFixable(ErrorKind.Formal.LetterCase.IncorrectCase, unit, null, incorrectRanges, fixer)
                : CheckErrorFactory.CreateCommon(ErrorKind.Formal.LetterCase.IncorrectCase, unit, null, incorrectRanges);
        }
    }
}
