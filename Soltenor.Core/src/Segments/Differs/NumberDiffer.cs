/*
 * Diffs numbers found in source and target text by their numeric value and reports the original
 * segment matches that differ. Each SegmentRangeMatch is turned into a NumberRangeMatch. A value
 * with no digit is looked up as a number word in that side's digit-text list, and any other value
 * is parsed with that side's NumberFormatInfo. The converted lists go to an inner MatchDiffer
 * keyed on the decimal value, and its results are mapped back to their SegmentRangeMatch.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Utilities.Comparers;
using Soltenor.Utilities.Numbers;

namespace Soltenor.Core.Segments.Differs
{
    public class NumberDiffer : IMatchDiffer<SegmentRangeMatch, decimal>
    {
        private readonly NumberFormatInfo _sourceInfo;
        private readonly NumberFormatInfo _targetInfo;
        private readonly ObservableCollection<DigitText> _sourceDigitTexts;
        private readonly ObservableCollection<DigitText> _targetDigitTexts;
        private readonly MatchDiffer<NumberRangeMatch, decimal> _differ;

        public NumberDiffer(NumberFormatInfo sourceInfo, NumberFormatInfo targetInfo, ObservableCollection<DigitText> sourceDigitTexts, ObservableCollection<DigitText> targetDigitTexts, bool skipSpaces)
        {
            _sourceInfo = sourceInfo;
            _targetInfo = targetInfo;
            _sourceDigitTexts = sourceDigitTexts;
            _targetDigitTexts = targetDigitTexts;

            // With skipSpaces, equal values match. Otherwise, unless either side is a number word,
            // the counts from GetLeadingSpaces and GetTrailingSpaces must also agree, so "007" and
            // "7" differ on a leading count of 2 against 0. Hash and group value both use Number,
            // which fits either rule.
            var comparer = new EqualGroupComparer<NumberRangeMatch, decimal>(
                skipSpaces ? 
                new Func<NumberRangeMatch, NumberRangeMatch, bool>((x, y) => x.Number == y.Number) : 
                new Func<NumberRangeMatch, NumberRangeMatch, bool>((x, y) => x.Number == y.Number && (x.TextNumber || y.TextNumber || GetLeadingSpaces(x.Match.Value) == GetLeadingSpaces(y.Match.Value) && GetTrailingSpaces(x.Match.Value) == GetTrailingSpaces(y.Match.Value))),
                x => x.Number.GetHashCode(), 
                x=>x.Number);
            _differ = new MatchDiffer<NumberRangeMatch, decimal>(comparer);


        }


        /// <summary>
        /// Counts '0' characters at the start of the text; for "0042" it returns 2.
        /// </summary>
        private static int GetLeadingSpaces(string number)
        {
            return number.TakeWhile(c => c == '0').Count();
        }

        /// <summary>
        /// Strips the decimal and group separators of both cultures from both ends, then counts '0'
        /// characters at the end by reversing the text. With '.' as separator, "1.500" gives 2, and
        /// "1.50." trims to "1.50" and gives 1.
        /// </summary>
        private int GetTrailingSpaces(string number)
        {
            var separators = _sourceInfo.NumberDecimalSeparator.ToCharArray()
                .Union(_sourceInfo.NumberGroupSeparator);
            var spaceSeparators = _targetInfo.NumberDecimalSeparator.ToCharArray().Union(_targetInfo.NumberGroupSeparator);
            var trimmed = number.Trim(separators.Union(spaceSeparators).ToArray());
            var reversed = new string(trimmed.Reverse().ToArray());
            return GetLeadingSpaces(reversed);
        }

        private List<NumberRangeMatch> GetSourceNumberRangeMatches(List<SegmentRangeMatch> matches)
        {

            // A value counts as a number word only when it contains no digit at all; any digit
            // sends it to NumbersUtility.GetNumber with the source format.
            return matches.Select(m => new { m, isTextNumber = !m.Value.Any(Char.IsDigit) }).Select(a => new { a, number = a.isTextNumber ? GetSourceDigitToText(a.m.Value) : NumbersUtility.GetNumber(a.m.Value, _sourceInfo) }).Select(a => new NumberRangeMatch(a.a.m, a.number, a.a.isTextNumber)).ToList();
        }

        private List<NumberRangeMatch> GetTargetNumberRangeMatches(List<SegmentRangeMatch> matches)
        {
            return matches.Select(m => new { m, isTextNumber = !m.Value.Any(Char.IsDigit) })
                .Select(a => new { a, number = a.isTextNumber ? GetTargetDigitToText(a.m.Value) : NumbersUtility.GetNumber(a.m.Value, _targetInfo) })
                .Select(a => new NumberRangeMatch(a.a.m, a.number, a.a.isTextNumber)).ToList();
        }

        private int GetSourceDigitToText(string value)
        {
            var text = _sourceDigitTexts.FirstOrDefault(x=>x.Forms.Contains(value, StringComparer.OrdinalIgnoreCase));

            // Words not found in any Forms list become 0, so two unknown words, or an unknown word
            // and a literal 0, compare as equal values.
            return text?.Digit ?? 0;
        }

        private int GetTargetDigitToText(string value)
        {
            var text = _targetDigitTexts.FirstOrDefault(x => x.Forms.Contains(value, StringComparer.OrdinalIgnoreCase));

            return text?.Digit ?? 0;
        }


        public void AddSource(List<SegmentRangeMatch> rangeMatches)
        {
            var numberRanges = GetSourceNumberRangeMatches(rangeMatches);
            _differ.AddSource(numberRanges);
        }

        public void AddTarget(List<SegmentRangeMatch> rangeMatches)
        {
            var numberRanges = GetTargetNumberRangeMatches(rangeMatches);
            _differ.AddTarget(numberRanges);
        }

        public List<SegmentRangeMatch> GetSourceDifferences()
        {
            return _differ.GetSourceDifferences().Select(x => x.Match).ToList();
        }

        public List<SegmentRangeMatch> GetTargetDifferences()
        {
            return _differ.GetTargetDifferences().Select(x => x.Match).ToList();
        }
    }
}
