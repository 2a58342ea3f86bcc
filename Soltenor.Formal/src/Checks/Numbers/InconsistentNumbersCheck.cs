/*
 * Compares the numbers in a unit's source and target and reports the ones that do not correspond
 * as one inconsistent-numbers error. The constructor builds per-culture number regexes, optional
 * digit-word regexes and a list of exclusion regexes from the settings. RecheckTu gathers matches
 * on both sides and drops any that lie inside exclusions or multi-dot numbers. It can also remove
 * numbers that were copied without localization, then passes the rest to the shared NumberDiffer
 * field. Multi-dot numbers are diffed separately, both sets of differences are merged, and custom
 * ignore rules then decide whether the error is yielded, suppressed or marked auto-ignored.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using Soltenor.Core;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.AppSettings.SpecificSettings.CultureDependent;
using Soltenor.Core.AppSettings.SpecificSettings.Formals;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Resources;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Differs;
using Soltenor.Core.Segments.Fixers;
using Soltenor.Core.Segments.Views;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.Numbers;

internal class InconsistentNumbersCheck : BaseCheck
{
    private readonly NumbersSettings _settings;
    private readonly ICustomIgnoresService _ignores;
    private readonly NumberDiffer _differ;
    /// <summary>
    /// When null, RecheckTu skips the unlocalized-number exclusion step.
    /// </summary>
    private readonly NumberFormattingAnalyzer? _formattingAnalyzer;
    /// <summary>
    /// Applied to both segments: a number match that is a sub-match of any of these matches is
    /// dropped.
    /// </summary>
    private readonly List<Regex> _exclusions = new();
    /// <summary>
    /// Always starts with the source culture's real-number pattern. A digit-word regex is appended
    /// only when conversion is enabled and the culture has digit texts.
    /// </summary>
    private readonly List<Regex> _sourceRegexes = new();
    private readonly List<Regex> _targetRegexes = new();

    public InconsistentNumbersCheck(
        NumbersSettings settings,
        NumberCultureSpecificSettings sourceCultureSettings,
        NumberCultureSpecificSettings targetCultureSettings,
        System.Globalization.NumberFormatInfo sourceFormatInfo,
        System.Globalization.NumberFormatInfo targetFormatInfo,
        ICustomIgnoresService ignores,
        NumberFormattingAnalyzer? formattingAnalyzer = null)
    {
        _settings = settings;
        _ignores = ignores;
        _formattingAnalyzer = formattingAnalyzer;

        // Each side's pattern uses its own culture's decimal sign and group separator, so source
        // and target numbers are recognised in their own formats.
        _sourceRegexes.Add(new(
            RegexUtils.Numbers.GetRealNumberPattern(sourceCultureSettings.DecimalSign.Value.ToString(), sourceCultureSettings.GroupSeparator.Value.ToString())));
        _targetRegexes.Add(new(
            RegexUtils.Numbers.GetRealNumberPattern(targetCultureSettings.DecimalSign.Value.ToString(), targetCultureSettings.GroupSeparator.Value.ToString())));

        _differ = new(
            sourceFormatInfo,
            targetFormatInfo,
            sourceCultureSettings.DigitsToText.Value,
            targetCultureSettings.DigitsToText.Value,
            settings.OmitMeaninglessZeros.Value);

        // The list must be non-empty. An empty list would yield the pattern \b()\b, which matches
        // an empty string at every word boundary.
        if (settings.DigitToTextConversion.Value && sourceCultureSettings.DigitsToText.Value.Any())
        {
            _sourceRegexes.Add(GetDigitTextRegex(sourceCultureSettings.DigitsToText.Value));
        }

        if (settings.DigitToTextConversion.Value && targetCultureSettings.DigitsToText.Value.Any())
        {
            _targetRegexes.Add(GetDigitTextRegex(targetCultureSettings.DigitsToText.Value));
        }

        if (settings.SkipFahrenheitInBraces.Value)
        {
            _exclusions.Add(RegexUtils.Characters.GetFahrenheitInBrackets(targetCultureSettings.DecimalSign.Value.ToString()));
        }

        if (settings.SkipImperialsInBraces.Value)
        {
            _exclusions.Add(RegexUtils.Numbers.ImperialsInBrackets);
        }

        var ignoredNumbers = settings.IgnoredNumbers.Value;
        if (!string.IsNullOrWhiteSpace(ignoredNumbers))
        {
            // The ignored-numbers setting is split on whitespace into one regex. Blank or
            // whitespace-only input adds no exclusion.
            _exclusions.Add(RegexUtils.Text.GetSplittingDelimitedInputStringRegex(ignoredNumbers, @"\s+"));
        }
    }

    /// <summary>
    /// Joins every form of every digit text with '|' and appends '+' after each parenthesised word
    /// group so that group may repeat. For example, forms one and tw(o) give \b(one|tw(o)+)\b,
    /// matched case-insensitively.
    /// </summary>
    private static Regex GetDigitTextRegex(ObservableCollection<DigitText> digitText)
    {
        var pattern = digitText.SelectMany(x => x.Forms).ToList().ToDelimitedString("|");
        pattern = Regex.Replace(pattern, @"\(\w+\)", x => x.Value + "+");
        return LazyRegex.Get($@"\b({pattern})\b", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    }

    protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
    {
        // Source and target pick the same kind of view from the same setting, so their ranges are
        // built the same way.
        ISegmentView sourceView = _settings.CheckInsideLockTags.Value ? unit.Source.Views.AlternativeSpaceTags : unit.Source.Views.SpaceTags;

        var sourceExclusionMatches = _exclusions.SelectMany(r => sourceView.GetMatches(r)).ToList();
        // Multi-dot numbers are kept out of ordinary number matching below and compared on their
        // own later.
        var sourceMultipleDotsNumbersMatches = sourceView.GetMatches(RegexUtils.Numbers.MultipleDotsNumbers);

        ISegmentView targetView = _settings.CheckInsideLockTags.Value ? unit.Target.Views.AlternativeSpaceTags : unit.Target.Views.SpaceTags;

        var targetExclusionMatches = _exclusions.SelectMany(r => targetView.GetMatches(r)).ToList();
        var targetMultipleDotsNumbers = targetView.GetMatches(RegexUtils.Numbers.MultipleDotsNumbers);

        // A number match is kept only if it is not a sub-match of any exclusion or multi-dot
        // match. Each kept match is trimmed into a range with its text.
        var sourceRanges = _sourceRegexes.SelectMany(r => sourceView.GetMatches(r))
            .Where(x => sourceExclusionMatches.All(r => !x.IsSubMatch(r)) && sourceMultipleDotsNumbersMatches.All(r => !x.IsSubMatch(r)))
            .Select(x => CreateRangeMatch(x, sourceView)).ToList();

        var targetRanges = _targetRegexes.SelectMany(r => targetView.GetMatches(r))
            .Where(x => targetExclusionMatches.All(r => !x.IsSubMatch(r)) && targetMultipleDotsNumbers.All(r => !x.IsSubMatch(r)))
            .Select(x => CreateRangeMatch(x, targetView)).ToList();

        if (_formattingAnalyzer != null)
        {
            // Runs before the differ sees the ranges, because it removes entries from both lists
            // in place.
            ExcludeUnlocalizedNumbers(unit, sourceRanges, targetRanges);
        }

        _differ.AddSource(sourceRanges);
        _differ.AddTarget(targetRanges);

        var sourceMultipleDotsRanges = sourceMultipleDotsNumbersMatches.Select(m => CreateRangeMatch(m, sourceView)).ToList();
        var targetMultipleDotsRanges = targetMultipleDotsNumbers.Select(m => CreateRangeMatch(m, targetView)).ToList();

        var (sourceMultipleDotsDifferences, targetMultipleDotsDifferences) = FindMultipleDotsDifferences(sourceMultipleDotsRanges, targetMultipleDotsRanges);

        // Union drops entries equal to ones already taken, so a range reported by both differs is
        // listed once.
        var sourceRangesUnion = _differ.GetSourceDifferences().Union(sourceMultipleDotsDifferences).ToList();
        var targetRangesUnion = _differ.GetTargetDifferences().Union(targetMultipleDotsDifferences).ToList();

        if (sourceRangesUnion.Any() || targetRangesUnion.Any())
        {
            // Only the first range of each side is passed to the ignore service. A side with no
            // differences passes its default value.
            var ignoreResult = _ignores.ShouldBeIgnored(unit, ErrorKind.Formal.Numbers.InconsistentNumbersInSourceAndTarget, sourceRangesUnion.FirstOrDefault(), targetRangesUnion.FirstOrDefault());
            if (!ignoreResult.IsIgnored)
            {
                var error = CheckErrorFactory.CreateCommon(ErrorKind.Formal.Numbers.InconsistentNumbersInSourceAndTarget, unit, sourceRangesUnion.ToList<SegmentRange>(), targetRangesUnion.ToList<SegmentRange>());
                // The error is still yielded, but flagged as auto-ignored with the name of the
                // rule that matched.
                if (ignoreResult.ShouldMarkAsNoError)
                {
                    error.SetAutoIgnored(ignoreResult.MatchedRuleName);
                }

                yield return error;
            }
        }
    }

    /// <summary>
    /// For each formatting issue whose text equals a source number not yet used, removes source
    /// ranges overlapping that number and target ranges overlapping the issue, so the pair is not
    /// reported as inconsistent. Each source number is consumed once, so two identical issues need
    /// two identical source numbers. Issues with no equal source number are skipped.
    /// </summary>
    private void ExcludeUnlocalizedNumbers(ITranslationUnit unit, List<SegmentRangeMatch> sourceRanges, List<SegmentRangeMatch> targetRanges)
    {
        var issues = _formattingAnalyzer!.FindIssues(unit);
        if (issues.Count == 0)
        {
            return;
        }

        var copiedNumbers = _formattingAnalyzer.GetNumbers(unit.Source);
        foreach (var issue in issues)
        {
            var copied = copiedNumbers.FirstOrDefault(s => s.Value == issue.Text);
            if (copied is null)
            {
                continue;
            }

            copiedNumbers.Remove(copied);
            sourceRanges.RemoveAll(m => m.Overlaps(copied));
            targetRanges.RemoveAll(m => m.Overlaps(issue.Range));
        }
    }

    /// <summary>
    /// Shrinks the match to its non-whitespace core. For example, value " 12 " at index 5 has
    /// leading 1 and trailing 1, giving a range starting at 6 with length 2 and text "12".
    /// </summary>
    private static SegmentRangeMatch CreateRangeMatch(Match match, ISegmentView view)
    {
        var startTrimmed = match.Value.TrimStart();
        var leadingLength = match.Value.Length - startTrimmed.Length;
        var trimmed = startTrimmed.TrimEnd();
        var trailingLength = startTrimmed.Length - trimmed.Length;
        return new SegmentRangeMatch(view.GetRange(match.Index + leadingLength, match.Length - (leadingLength + trailingLength)), trimmed);
    }

    /// <summary>
    /// Uses a fresh StringDiffer on each call and returns the source differences first and the
    /// target differences second.
    /// </summary>
    private static Tuple<List<SegmentRangeMatch>, List<SegmentRangeMatch>> FindMultipleDotsDifferences(List<SegmentRangeMatch> sourceMatches, List<SegmentRangeMatch> targetMatches)
    {
        MatchDiffer<SegmentRangeMatch, string> differ = new StringDiffer();
        differ.AddSource(sourceMatches);
        differ.AddTarget(targetMatches);
        return new Tuple<List<SegmentRangeMatch>, List<SegmentRangeMatch>>(differ.GetSourceDifferences(), differ.GetTargetDifferences());
    }
}
