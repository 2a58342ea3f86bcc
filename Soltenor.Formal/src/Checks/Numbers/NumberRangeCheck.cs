/*
 * Checks numeric ranges in the target in two phases and reports one error at most. First, each
 * "number dash number" range found in the source is looked up in the target by its two numbers. If
 * the target separates them with no range character at all, the gaps are reported with no fix.
 * Only when the first phase finds none of those does the second phase run. It flags target ranges
 * whose separator differs from the culture's correct range form, plus ellipsis-separated source
 * ranges, and all of them can be fixed by replacing them with the correct value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Extensions;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Fixers;
using Soltenor.Formal.Common;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.Numbers
{
    internal class NumberRangeCheck : BaseCheck
    {
        public NumberRangeCheck(string rangeSign, bool requiredRangeSpaces, bool strictRangeSignMatches, ICustomIgnoresService ignores)
        {
            _ignores = ignores;
            _correctRangeValue = $"{(requiredRangeSpaces ? '\u00A0'.ToString() : string.Empty)}{rangeSign}{(requiredRangeSpaces ? '\u00A0'.ToString() : string.Empty)}";

            // This runs after the field initializer, so the space-only default is replaced by a
            // looser comparison that also treats minus and tilde variants as equal.
            if (!strictRangeSignMatches)
            {
                _normalized = x => x.NormalizedSpaces().NormalizedMinusSigns().NormalizedTildeSigns();
            }

            // The correct value is normalized once, so the second phase can compare each match
            // against it with the same function.
            _correctRangeNormalizationValue = _normalized(_correctRangeValue);
        }

        /// <summary>
        /// Matches an escaped dot ("\." as produced by Regex.Escape) or a comma, so either
        /// separator can be widened into NumberSeparatorClass.
        /// </summary>
        private static readonly Regex NumberSeparators = new Regex(@"\\\.|,", RegexOptions.Compiled);

        private static string GetNumberPattern(string number)
        {
            var escapedMinus = RegexUtils.Characters.MinusSigns.Replace(Regex.Escape(number), MinusSignClass);
            return NumberStart + NumberSeparators.Replace(escapedMinus, NumberSeparatorClass) + NumberEnd;
        }

        private const string MinusSignClass = @"[-\u2013\u2014\u2212\u2011]";
        private const string NumberStart = @"(?<!\d[.,]?)";
        private const string NumberEnd = @"(?![.,]?\d)";
        /// <summary>
        /// One range end: optional parentheses and minus, then digits with optional dot or comma
        /// groups.
        /// </summary>
        private const string WholeNumber = @"\(?[-\u2013\u2014\u2212\u2011]?(?<!\d[.,]?)\d+(?:[.,]\d+)*\)?";

        private static readonly Regex FullRangeRegex = new Regex(
            $@"({WholeNumber})\s?[-‐‑‒–—―]\s?({WholeNumber})",
            RegexOptions.Compiled);

        private const string NumberSeparatorClass = @"[.,\u00a0\u202f]";
        private readonly string _correctRangeValue;
        private readonly string _correctRangeNormalizationValue;
        private readonly ICustomIgnoresService _ignores;

        private readonly Regex _numbeRangesRegex = RegexUtils.Numbers.GetNumberRangeRegex(Characters.NumberRanges);

        private readonly Regex[] _exclusions =
        {
            RegexUtils.Dates.ShortDate,
            RegexUtils.Phones.MobilePhoneNumber,
            RegexUtils.Phones.FaxNumber,
        };

        /// <summary>
        /// The default normalization only unifies spaces, and the constructor may replace it.
        /// </summary>
        private Func<string, string> _normalized = x => x.NormalizedSpaces();

        /// <summary>
        /// A gap consisting only of "..." or "…", optionally with one whitespace on each side.
        /// </summary>
        private static readonly Regex EllipsisGapRegex = new Regex(@"^\s?(\.\.\.|…)\s?$", RegexOptions.Compiled);

        /// <summary>
        /// Any of these characters in the target gap counts as a range sign, so such gaps are left
        /// to the second phase.
        /// </summary>
        private static readonly char[] RangeChars = Characters.NumberRanges.Concat(new[] { '‐', '‑', '‒', '–', '—', '―' }).Distinct().ToArray();

        protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
        {
            var targetView = unit.Target.Views.OmitTags;
            var sourceView = unit.Source.Views.OmitTags;
            var targetText = targetView.Text;
            var sourceText = sourceView.Text;
            // The exclusion matches are computed once on the target, so ranges inside short dates
            // and phone or fax numbers can be skipped later.
            var targetExclusions = _exclusions.SelectMany(r => r.Matches(targetText).OfType<Match>()).ToList();
            var full = new List<SegmentRange>();
            var ellipsisSeparated = new List<Capture>();

            foreach (Match match in FullRangeRegex.Matches(sourceText))
            {
                var left = match.Groups[1].Value;
                var right = match.Groups[2].Value;
                // The lazy "(.*?)" captures the shortest text between the two numbers in the
                // target, and only the first target match is examined.
                var pattern = GetNumberPattern(left) + "(.*?)" + GetNumberPattern(right);

                var targetMatch = Regex.Match(targetText, pattern);

                if (!targetMatch.Success)
                {
                    continue;
                }

                var targetGroup = targetMatch.Groups[1];
                var targetNumberSign = targetGroup.Value;

                if (targetNumberSign.IndexOfAny(RangeChars) < 0)
                {
                    if (EllipsisGapRegex.IsMatch(targetNumberSign))
                    {
                        ellipsisSeparated.Add(targetGroup);
                        continue;
                    }

                    var start = targetGroup.Index;
                    var length = targetGroup.Length;

                    // An empty gap would give an empty range, so it is widened by one character on
                    // each side where the text allows. For a gap at index 3 in a 10-character text
                    // this gives start 2 and length 2.
                    if (length == 0)
                    {
                        if (start > 0)
                        {
                            start--;
                            length++;
                        }
                        if (start + length < targetText.Length)
                        {
                            length++;
                        }

                        // Length stays 0 only when the target text is empty, and then there is
                        // nothing to mark.
                        if (length == 0)
                        {
                            continue;
                        }
                    }

                    full.Add(targetView.GetRange(start, length));
                }
            }

            // Missing range signs take precedence. When any are found, only this non-fixable error
            // is returned and the second phase is skipped.
            if (full.Any())
            {
                var ignoreResult = _ignores.ShouldBeIgnored(unit, ErrorKind.Formal.Numbers.InvalidNumberRange, null, full.First());

                if (ignoreResult.IsIgnored)
                {
                    yield break;
                }

                var error = CheckErrorFactory.CreateCommon(ErrorKind.Formal.Numbers.InvalidNumberRange, unit, null, full);

                if (ignoreResult.ShouldMarkAsNoError)
                {
                    error.SetAutoIgnored(ignoreResult.MatchedRuleName);
                }

                yield return error;
                yield break;
            }

            // Keeps matches that are not sub-matches of an exclusion and whose normalized value
            // differs from the correct one, then adds the ellipsis gaps. Sorting by index keeps
            // the ranges in text order for the fixer.
            var problematic = _numbeRangesRegex.Matches(targetText).OfType<Match>()
                .Where(x => targetExclusions.All(r => !x.IsSubMatch(r)))
                .Where(x => _normalized(x.Value) != _correctRangeNormalizationValue)
                .Concat(ellipsisSeparated)
                .OrderBy(x => x.Index)
                .ToList();

            if (problematic.Any())
            {
                var targetRanges = problematic.Select(x => targetView.GetRange(x.Index, x.Length)).ToList();
                var ignoreResult = _ignores.ShouldBeIgnored(unit, ErrorKind.Formal.Numbers.InvalidNumberRange, null, targetRanges.FirstOrDefault());

                if (ignoreResult.IsIgnored)
                {
                    yield break;
                }

                // Every flagged range, ellipsis gaps included, is replaced with the same correct
                // range value.
                var fixer = new ReplaceTextFixer(unit.Target, targetRanges, _correctRangeValue);
                var error = unit.Target.IsEditable
                    ? CheckErrorFactory.CreateFixable(ErrorKind.Formal.Numbers.InvalidNumberRange, unit, null, targetRanges, fixer)
                    : CheckErrorFactory.CreateCommon(ErrorKind.Formal.Numbers.InvalidNumberRange, unit, null, targetRanges);

                if (ignoreResult.ShouldMarkAsNoError)
                {
                    error.SetAutoIgnored(ignoreResult.MatchedRuleName);
                }

                yield return error;
            }
        }
    }
}
