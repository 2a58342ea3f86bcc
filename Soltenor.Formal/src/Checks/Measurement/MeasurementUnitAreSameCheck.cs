/*
 * Compares the numbers that are followed by a measurement unit in a source and a target segment,
 * and reports those whose counterpart is missing on the other side. Analyze finds number-and-unit
 * spans in both texts and records every span it saw in the covered lists. It then pairs unmatched
 * source and target numbers by equal digits, drops the pairs the custom ignore service excludes,
 * and collects the remaining ranges into a PairAnalysis. When the target is editable it also
 * builds a fixer that rewrites a target number with the target-language spelling of its paired
 * source unit. RecheckTu turns one PairAnalysis into at most one error.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.AppSettings.SpecificSettings.CultureDependent;
using Soltenor.Core.AppSettings.ViewModels.Measurements;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Extensions;
using Soltenor.Core.Segments.Fixers;
using Soltenor.Core.Segments.Views;
using Soltenor.Formal.Common;

namespace Soltenor.Formal.Checks.Measurement
{
    /// <summary>
    /// Result of one Analyze call. It holds the ranges to report and the spans of every
    /// number-and-unit found, which are filled even for locked or unparsable numbers. It also holds
    /// an optional fixer and whether an ignore rule asked for the error to be marked as no error,
    /// with the first such rule's name.
    /// </summary>
    internal sealed class PairAnalysis
    {
        public List<SegmentRange> SourceRanges { get; private set; }
        public List<SegmentRange> TargetRanges { get; private set; }
        public List<SegmentRange> CoveredSource { get; private set; }
        public List<SegmentRange> CoveredTarget { get; private set; }
        public IFixer? Fixer { get; set; }
        public bool MarkAsNoError { get; set; }
        public string? MatchedRuleName { get; set; }

        /// <summary>
        /// True when at least one non-ignored pair contributed a range; the covered lists do not
        /// count.
        /// </summary>
        public bool HasErrors => SourceRanges.Count > 0 || TargetRanges.Count > 0;

        public PairAnalysis()
        {
            SourceRanges = new List<SegmentRange>();
            TargetRanges = new List<SegmentRange>();
            CoveredSource = new List<SegmentRange>();
            CoveredTarget = new List<SegmentRange>();
        }
    }

    /// <summary>
    /// Pair rule for measurement units, set up for one language pair. The factory supplies the
    /// regexes, number formats and resolved unit lists once, and they are reused for every unit
    /// checked.
    /// </summary>
    internal class MeasurementUnitAreSameCheck : BaseCheck
    {
        // \p{Zs} accepts every Unicode space separator, including the no-break spaces.
        private static readonly Regex Spaces = new Regex(@"\p{Zs}", RegexOptions.Compiled);

        private readonly Regex _sourceNumbersRegex;
        private readonly Regex _targetNumbersRegex;
        private readonly NumberFormatInfo _sourceNumberFormat;
        private readonly NumberFormatInfo _targetNumberFormat;
        private readonly bool _doNotReportNewTargetUnits;
        private readonly List<MeasurementViewModel> _sourceMeasurements;
        private readonly List<MeasurementViewModel> _targetMeasurements;
        private readonly CultureSpecificSettings _targetSettings;
        private readonly ICustomIgnoresService _ignores;

        public MeasurementUnitAreSameCheck(List<MeasurementViewModel> sourceMeasurements, List<MeasurementViewModel> targetMeasurements, CultureSpecificSettings targetSettings,
            Regex sourceNumbers, Regex targetNumbers, NumberFormatInfo sourceNumberFormat, NumberFormatInfo targetNumberFormat,
            bool doNotReportNewTargetUnits, ICustomIgnoresService ignores)
        {
            _sourceMeasurements = sourceMeasurements;
            _targetMeasurements = targetMeasurements;
            _sourceNumbersRegex = sourceNumbers;
            _targetNumbersRegex = targetNumbers;
            _sourceNumberFormat = sourceNumberFormat;
            _targetNumberFormat = targetNumberFormat;
            _targetSettings = targetSettings;
            _doNotReportNewTargetUnits = doNotReportNewTargetUnits;
            _ignores = ignores;
        }

        /// <summary>
        /// Wraps Analyze for standalone use: all ranges go into a single error, which is fixable
        /// only when Analyze produced a fixer.
        /// </summary>
        protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
        {
            PairAnalysis analysis = Analyze(unit);
            if (!analysis.HasErrors)
                return Enumerable.Empty<CheckError>();

            CommonError resultError = analysis.Fixer != null
                ? CheckErrorFactory.CreateFixable(ErrorKind.Formal.Measurement.InconsistentMeasurementUnits, unit, analysis.SourceRanges, analysis.TargetRanges, analysis.Fixer)
                : CheckErrorFactory.CreateCommon(ErrorKind.Formal.Measurement.InconsistentMeasurementUnits, unit, analysis.SourceRanges, analysis.TargetRanges);

            // A pair matched by a rule that marks issues as no error still yields the error,
            // flagged as auto-ignored under the first rule name found.
            if (analysis.MarkAsNoError)
                resultError.SetAutoIgnored(analysis.MatchedRuleName);

            return new List<CheckError> { resultError };
        }

        /// <summary>
        /// Pairs the numbers with units in source and target and reports the pairs left standing. The
        /// spans of all numbers with units are exposed on the result so a caller that also runs the
        /// unit-only rule can leave those spans alone.
        /// </summary>
        internal PairAnalysis Analyze(ITranslationUnit unit)
        {
            PairAnalysis analysis = new PairAnalysis();

            // With an empty target nothing is searched, so the covered lists stay empty as well.
            if (unit.Target.IsEmpty)
                return analysis;

            List<NumberInUnits> sourceNumbers = FindNumbers(unit.Source.Views.SpaceTags, _sourceNumbersRegex, _sourceNumberFormat, _sourceMeasurements, analysis.CoveredSource);
            List<NumberInUnits> targetNumbers = FindNumbers(unit.Target.Views.SpaceTags, _targetNumbersRegex, _targetNumberFormat, _targetMeasurements, analysis.CoveredTarget);

            List<NumberInUnits> sourceWrongUnits = GetWrongUnits(sourceNumbers, targetNumbers);
            // With this setting on, target-only numbers are never reported, which also leaves no
            // target errors to fix.
            List<NumberInUnits> targetWrongUnits = _doNotReportNewTargetUnits ? new List<NumberInUnits>() : GetWrongUnits(targetNumbers, sourceNumbers);

            if (!sourceWrongUnits.Any() && !targetWrongUnits.Any())
                return analysis;

            List<Tuple<NumberInUnits, NumberInUnits>> pairs = new List<Tuple<NumberInUnits, NumberInUnits>>();

            // Each source number takes the first unclaimed target number with the same Digits, and
            // removing that target keeps it from pairing twice. For example, source 5 kg and 7 kg
            // against target 5 lb yields (5 kg, 5 lb) and (7 kg, null).
            foreach (NumberInUnits sourceValue in sourceWrongUnits)
            {
                NumberInUnits targetValue = targetWrongUnits
                    .FirstOrDefault(x => x.Digits == sourceValue.Digits);

                pairs.Add(Tuple.Create(sourceValue, targetValue));

                if (targetValue != null)
                    targetWrongUnits.Remove(targetValue);
            }

            // Target-only numbers become pairs with a null source side.
            foreach (NumberInUnits value in targetWrongUnits)
                pairs.Add(Tuple.Create((NumberInUnits)null!, value));
            // The list is emptied and refilled below with the targets that survive the ignore
            // filter, in the same order as pairedSources, because CreateFixer matches the two
            // lists by index.
            targetWrongUnits.Clear();
            // For each surviving target number, the source number it was paired with, or the first
            // source number of equal value when it has no pair.
            List<NumberInUnits> pairedSources = new List<NumberInUnits>();

            // A copy is iterated because ignored pairs are removed from the list inside the loop.
            foreach (Tuple<NumberInUnits, NumberInUnits> pair in pairs.ToList())
            {
                SegmentRange? sourceRange = pair.Item1 != null ? pair.Item1.Range : null;
                SegmentRange? targetRange = pair.Item2 != null ? pair.Item2.Range : null;

                // Either side may be null here, for a number found on one side only.
                IgnoreResult ignored = _ignores.ShouldBeIgnored(unit, ErrorKind.Formal.Measurement.InconsistentMeasurementUnits, sourceRange, targetRange);
                if (ignored.IsIgnored)
                {
                    pairs.Remove(pair);
                }
                else
                {
                    if (pair.Item1 != null)
                        analysis.SourceRanges.Add(pair.Item1.Range);

                    if (pair.Item2 != null)
                    {
                        targetWrongUnits.Add(pair.Item2);
                        // The fallback can still be null when no source number has these digits;
                        // CreateFixer skips such entries.
                        pairedSources.Add((pair.Item1 ?? sourceNumbers.FirstOrDefault(sn => sn.Digits == pair.Item2.Digits))!);
                        analysis.TargetRanges.Add(pair.Item2.Range);
                    }
                }

                // Checked whether or not the pair was ignored, and only the first rule name is
                // kept.
                if (ignored.ShouldMarkAsNoError)
                {
                    analysis.MarkAsNoError = true;
                    analysis.MatchedRuleName = analysis.MatchedRuleName ?? ignored.MatchedRuleName;
                }
            }

            // When every pair was ignored, no fixer is built.
            if (!analysis.HasErrors)
                return analysis;

            IFixer fixer = CreateFixer(unit.Target, targetWrongUnits, pairedSources);
            // The fixer is kept only if the target is editable, the source has numbers with units,
            // some target number survived, new target units are reported and at least one
            // replacement was produced.
            analysis.Fixer = unit.Target.IsEditable && sourceNumbers.Any() && targetWrongUnits.Any() && !_doNotReportNewTargetUnits && fixer.FixedValues.Count != 0 ? fixer : null;
            return analysis;
        }

        /// <summary>
        /// Builds one replacement per target error whose paired source unit exists in the target
        /// language under the same Id and differs from the unit already found. The text is the
        /// target's Digits, then a space when the target culture's spacing setting is on, then the
        /// unit's first spelling. For example, Digits 5 with spacing on and spellings "km",
        /// "kilometre" gives "5 km".
        /// </summary>
        private IFixer CreateFixer(ISegment targetSegment, List<NumberInUnits> targetErrors, List<NumberInUnits> sourceNumbers)
        {
            List<SegmentRange> fixedRanges = new List<SegmentRange>();
            List<string> fixedValues = new List<string>();

            for (int i = 0; i < targetErrors.Count; i++)
            {
                NumberInUnits targetError = targetErrors[i];
                // The replacement unit comes from the source number at the same position, and
                // is looked up by Id in the target language's unit list.
                NumberInUnits? possibleUnit = sourceNumbers[i];
                if (possibleUnit == null)
                    continue;

                MeasurementViewModel? newPossibleUnit = _targetMeasurements.FirstOrDefault(u => u.Id == possibleUnit.MeasurementUnit.Id);
                // Skipped when the source unit has no target-language counterpart, or when the
                // target already uses that same unit object.
                if (newPossibleUnit == null || ReferenceEquals(newPossibleUnit, targetError.MeasurementUnit))
                    continue;

                bool spacingSpace = _targetSettings.Measurements.MeasurementUnitsSpacingSpace.Value;

                fixedRanges.Add(targetError.Range);
                fixedValues.Add($"{targetError.Digits}{(spacingSpace ? " " : string.Empty)}{newPossibleUnit.Value.First()}");
            }

            return new ReplaceTextFixer(targetSegment, fixedRanges, fixedValues);
        }

        /// <summary>
        /// Collects the numbers in the view text that are followed, after any whitespace, by a
        /// known unit spelling. Every such span is added to covered before the locked-content and
        /// parse checks, so spans skipped later still count as covered.
        /// </summary>
        private static List<NumberInUnits> FindNumbers(ISegmentView segmentView, Regex numbersRegex, NumberFormatInfo format, List<MeasurementViewModel> units, List<SegmentRange> covered)
        {
            // Empty matches are dropped, since the numbers pattern can match at a position without
            // consuming text.
            List<Match> strings = numbersRegex.Matches(segmentView.Text).OfType<Match>().Where(m => !String.IsNullOrEmpty(m.Value)).ToList();

            List<NumberInUnits> pairs = new List<NumberInUnits>();
            foreach (var stringMatch in strings)
            {
                int offset = stringMatch.Index + stringMatch.Length;
                int unitOffset = GetUnitOffset(segmentView.Text, offset);

                List<UnitMatch> candidates = FindUnitCandidates(segmentView.Text, unitOffset, units);
                if (candidates.Count == 0)
                    continue;

                // All candidates share the longest spelling length, so the first one sets the end
                // of the range. For "12 kg" the match is at 0 with length 2, the unit starts at 3,
                // and the length is 3 - 0 + 2 = 5.
                int offsetCorrection = unitOffset - stringMatch.Index + candidates[0].Spelling.Length;
                var range = segmentView.GetRange(stringMatch.Index, offsetCorrection);
                covered.Add(range);

                // Numbers whose span touches locked content are not compared.
                if (range.Ranges != null && range.Ranges.Any(r => r.Element != null && r.Element.IsLockedContent()))
                    continue;

                // Text that does not parse as a decimal is left out of the comparison.
                decimal? value = ParseNumber(stringMatch.Value, format);
                if (value.HasValue)
                    pairs.Add(new NumberInUnits(value.Value, range, candidates.Select(c => c.Unit).ToList()));
            }

            return pairs;
        }

        /// <summary>
        /// Every unit whose spelling matches the text at the unit position. When a unit name is the
        /// prefix of another, only the units with the longest matching spelling are kept.
        /// Empty when nothing at the offset is a unit.
        /// </summary>
        private static List<UnitMatch> FindUnitCandidates(string text, int offset, List<MeasurementViewModel> units)
        {
            List<UnitMatch> matches = new List<UnitMatch>();
            foreach (MeasurementViewModel unit in units)
            {
                // For each unit, only its longest spelling that matches at the offset is taken;
                // empty spellings are skipped.
                string? spelling = unit.Value.Where(v => !String.IsNullOrEmpty(v) && IsMeasurementUnit(text, offset, v)).OrderByDescending(v => v.Length).FirstOrDefault();
                if (spelling != null)
                    matches.Add(new UnitMatch { Unit = unit, Spelling = spelling });
            }

            if (matches.Count == 0)
                return matches;

            // For example, with spellings m and m² both listed, "m²" in the text matches both, and
            // only the m² unit is kept.
            int longest = matches.Max(m => m.Spelling.Length);
            return matches.Where(m => m.Spelling.Length == longest).ToList();
        }

        private sealed class UnitMatch
        {
            public MeasurementViewModel Unit = null!;
            public string Spelling = null!;
        }

        /// <summary>
        /// True when the spelling starts exactly at offset and, if it ends in a word character, is
        /// not followed by another word character; the match is case-sensitive. One character past
        /// the spelling is included in the tested text so the word boundary can see it. For
        /// example, unit m at "mm" only matches at index 1, so it is rejected.
        /// </summary>
        private static bool IsMeasurementUnit(string text, int offset, string unit)
        {
            if ((offset + unit.Length) > text.Length)
                return false;

            String pattern = $@"{Regex.Escape(unit)}";

            if (Regex.IsMatch(unit.Last().ToString(), @"\w"))
                pattern += @"\b";

            Match unitMatch = Regex.Match(offset + unit.Length + 1 <= text.Length ? text.Substring(offset, unit.Length + 1) : text.Substring(offset, unit.Length), pattern);

            return unitMatch.Length == unit.Length && unitMatch.Index == 0;
        }

        /// <summary>
        /// Normalises the text to invariant form before parsing: the group separator is removed
        /// first, then the decimal separator becomes a dot, then all space separators are stripped.
        /// The order matters when a culture uses the dot for grouping: with group "." and decimal
        /// ",", "1.234,5" becomes "1234,5", then "1234.5", and parses as 1234.5.
        /// </summary>
        private static decimal? ParseNumber(string numberText, NumberFormatInfo format)
        {
            if (String.IsNullOrEmpty(numberText))
                return null;

            String trimmed = numberText;

            if (!String.IsNullOrEmpty(format.NumberGroupSeparator))
                trimmed = trimmed.Replace(format.NumberGroupSeparator, String.Empty);

            if (!String.IsNullOrEmpty(format.NumberDecimalSeparator))
                trimmed = trimmed.Replace(format.NumberDecimalSeparator, ".");

            trimmed = Spaces.Replace(trimmed, String.Empty);

            if (decimal.TryParse(trimmed, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal result))
                return result;

            return null;

        }

        /// <summary>
        /// Skips every char.IsWhiteSpace character, tabs and line breaks included, so a unit may
        /// follow its number after any amount of whitespace. Returns text.Length when only
        /// whitespace remains.
        /// </summary>
        private static int GetUnitOffset(string text, int offset)
        {
            while (offset < text.Length && char.IsWhiteSpace(text[offset]))
                offset++;

            return offset;
        }

        /// <summary>
        /// Returns the numbers of the first list that Contains does not find among those numbers of
        /// the second list whose unit has at least one non-blank spelling.
        /// </summary>
        private static List<NumberInUnits> GetWrongUnits(List<NumberInUnits> first, List<NumberInUnits> second)
        {
            return first.Where(su => !second.Where(s => s.MeasurementUnit.Value.Any(v => !String.IsNullOrWhiteSpace(v))).Contains(su)).ToList();
        }
    }
}
