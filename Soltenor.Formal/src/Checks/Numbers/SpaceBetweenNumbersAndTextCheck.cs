/*
 * Reports target fragments where a number and text are written together, unless the same fragment
 * occurs in the source, lies inside an exclusion, or a custom ignore rule hides it. Service-pack
 * versions and dimensions are always excluded, and a whitespace-separated setting can add more
 * exclusions. The suggested fix inserts a space between the text and the number, and it is offered
 * only when the target is editable.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Soltenor.Core;
using Soltenor.Core.AppSettings.SpecificSettings.Formals;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Resources;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Fixers;
using Soltenor.Core.Segments.Views;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.Numbers;

internal class SpaceBetweenNumbersAndTextCheck : BaseCheck
{
    private readonly ICustomIgnoresService _ignores;
    private readonly List<Regex> _exclusions = new() { RegexUtils.Numbers.ServicePackVersion, RegexUtils.Numbers.Dimension };

    public SpaceBetweenNumbersAndTextCheck(NumbersSettings settings, ICustomIgnoresService ignores)
    {
        _ignores = ignores;

        var ignoredNumberWithText = settings.IgnoredNumberWithText.Value;
        if (!string.IsNullOrWhiteSpace(ignoredNumberWithText))
        {
            _exclusions.Add(RegexUtils.Text.GetSplittingDelimitedInputStringRegex(ignoredNumberWithText, @"\s+"));
        }
    }

    protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
    {
        ISegmentView sourceView = unit.Source.Views.PreserveTags;
        ISegmentView targetView = unit.Target.Views.PreserveTags;

        var sourceNumbers = sourceView.GetMatchesValues(RegexUtils.Numbers.NumberWithText).ToList();

        var targetExclusionMatches = _exclusions.SelectMany(r => targetView.GetMatches(r)).ToList();
        var matches = RegexUtils.Numbers.NumberWithText.Matches(targetView.Text).OfType<Match>()
            .Where(x => targetExclusionMatches.All(s => !x.IsSubMatch(s)))
            .Where(x => !sourceNumbers.Contains(x.Value)).ToList();

        if (matches.Any())
        {
            var ranges = matches.Select(x => targetView.GetRange(x.Index, x.Length)).ToList();
            var ignoreResult = _ignores.ShouldBeIgnored(unit, ErrorKind.Formal.Numbers.SpaceBetweenNumbersAndText, null, ranges.FirstOrDefault());
            if (ignoreResult.IsIgnored)
            {
                // An ignored result ends the check with no error at all.
                yield break;
            }

            // Each replacement applies the text-before-number rule, then the number-before-text
            // rule, each putting a space between groups 1 and 2. The replacements line up by index
            // with ranges.
            var replacement = matches.Select(x => RegexUtils.Numbers.NumberBeforeText.Replace(RegexUtils.Numbers.TextBeforeNumber.Replace(x.Value, "$1 $2"), "$1 $2")).ToList();

            var fixer = new ReplaceTextFixer(unit.Target, ranges, replacement);
            var error = unit.Target.IsEditable
                ? CheckErrorFactory.CreateFixable(ErrorKind.Formal.Numbers.SpaceBetweenNumbersAndText, unit, null, ranges, fixer)
                : CheckErrorFactory.CreateCommon(ErrorKind.Formal.Numbers.SpaceBetweenNumbersAndText, unit, null, ranges);
            if (ignoreResult.ShouldMarkAsNoError)
            {
                error.SetAutoIgnored(ignoreResult.MatchedRuleName);
            }

            yield return error;
        }
    }
}
