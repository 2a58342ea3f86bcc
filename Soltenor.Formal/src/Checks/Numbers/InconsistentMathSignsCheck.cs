/*
 * Flags units whose math signs beside numbers differ between source and target. The constructor
 * builds one regex from the sign list and the unit symbols; RecheckTu runs it over the tag-free
 * text of both sides, normalizes each hit and compares the sequences. A count mismatch is reported
 * in preference to an order mismatch, and custom ignore rules can drop the error or mark it
 * auto-ignored.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Segments;

namespace Soltenor.Formal.Checks.Numbers
{
    /// <summary>
    /// Compares the math signs that stand next to numbers (or next to a number's unit) in source
    /// and target: a sign found a different number of times gives DifferentAmountOfSameSigns; the
    /// same signs in another order give WrongSignsOrder. Unless strict, equivalent spellings count
    /// as one sign ("&lt;=" and "≤", "+/-" and "±", "*" and "×", "!=" and "≠").
    /// </summary>
    internal class InconsistentMathSignsCheck : BaseCheck
    {
        /// <summary>
        /// The two- and three-character spellings come before the single-character class, so
        /// "&lt;=" matches as one sign, not as "&lt;" then "=".
        /// </summary>
        private const string Signs = @"<=|>=|!=|\+/-|\+-|[=\u2260\u2248<>\u2264\u2265\u00B1+\u00D7\u00F7*]";

        private static readonly Dictionary<string, string> Equivalents = new Dictionary<string, string>
        {
            { "<=", "\u2264" }, { ">=", "\u2265" }, { "!=", "\u2260" }, { "+/-", "\u00B1" }, { "+-", "\u00B1" }, { "*", "\u00D7" }
        };

        private readonly bool _strict;
        private readonly ICustomIgnoresService _ignores;
        private readonly Regex _signRegex;

        public InconsistentMathSignsCheck(bool strict, ICustomIgnoresService ignores, IEnumerable<string> unitSymbols)
        {
            _strict = strict;
            _ignores = ignores;
            // Blank and duplicate symbols are dropped, and escaping makes symbols containing regex
            // characters match literally.
            var units = string.Join("|", (unitSymbols ?? Enumerable.Empty<string>())
                .Where(u => !string.IsNullOrWhiteSpace(u)).Distinct().OrderByDescending(u => u.Length).Select(Regex.Escape));
            // Example: with the unit "%", a sign after "50 %" still counts, because the operand
            // may be a digit followed by a unit.
            var operand = units.Length == 0 ? @"\d" : $@"(?:\d|\d\s*(?:{units}))";
            // A sign counts when a number (or number and unit) precedes it, or when a number
            // follows it, optionally with an ASCII or Unicode minus.
            _signRegex = new Regex($@"(?<={operand}\s*)(?:{Signs})|(?:{Signs})(?=\s*[-\u2212]?\d)");
        }

        protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
        {
            var source = unit.Source.Views.OmitTags.GetRangeMatches(_signRegex);
            var target = unit.Target.Views.OmitTags.GetRangeMatches(_signRegex);
            var sourceSigns = source.Select(m => Normalize(m.Value)).ToList();
            var targetSigns = target.Select(m => Normalize(m.Value)).ToList();

            if (sourceSigns.SequenceEqual(targetSigns))
            {
                yield break;
            }

            // Example: source "+ =" against target "= =" gives counts + 1/0 and = 1/2, so both
            // differ; source "< >" against target "> <" gives none, so only the order differs.
            var differing = sourceSigns.Concat(targetSigns).Distinct()
                .Where(s => sourceSigns.Count(x => x == s) != targetSigns.Count(x => x == s)).ToList();

            CheckErrorKind kind;
            List<SegmentRange> sourceRanges, targetRanges;
            if (differing.Any())
            {
                kind = ErrorKind.Formal.Numbers.DifferentAmountOfSameSigns;
                sourceRanges = source.Where(m => differing.Contains(Normalize(m.Value))).ToList<SegmentRange>();
                targetRanges = target.Where(m => differing.Contains(Normalize(m.Value))).ToList<SegmentRange>();
            }
            else
            {
                kind = ErrorKind.Formal.Numbers.WrongSignsOrder;
                sourceRanges = source.ToList<SegmentRange>();
                targetRanges = target.ToList<SegmentRange>();
            }

            // Only the first range of each side is passed; it is null when that side has no sign.
            var ignoreResult = _ignores.ShouldBeIgnored(unit, kind, sourceRanges.FirstOrDefault(), targetRanges.FirstOrDefault());
            if (ignoreResult.IsIgnored)
            {
                yield break;
            }

            var error = CheckErrorFactory.CreateCommon(kind, unit, sourceRanges, targetRanges);
            if (ignoreResult.ShouldMarkAsNoError)
            {
                error.SetAutoIgnored(ignoreResult.MatchedRuleName);
            }

            yield return error;
        }

        private string Normalize(string sign)
        {
            // In strict mode every spelling stays distinct, so "<=" and "≤" count as different
            // signs.
            return !_strict && Equivalents.TryGetValue(sign, out var same) ? same : sign;
        }
    }
}
