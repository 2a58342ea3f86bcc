/*
 * Finds numbers in a translation unit's target text whose written form differs from the form the
 * target culture expects, and reports them as one fixable error with a proposed replacement for
 * each. The factory builds target and source NumberFormatInfo objects from per-culture decimal and
 * group settings and hands them to NumberFormattingAnalyzer. The analyzer extracts number matches
 * by regex, blanks out untranslatables, and drops matches covered by exclusion patterns. It skips
 * target numbers whose source value looks like a code or a year, and compares each remaining
 * number against expected formats after running both through converter chains. Finally it removes
 * numbers that sit inside a term's correct translation, and NumberFormattingCheck filters the
 * surviving issues through the custom ignore service before emitting the error.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.AppSettings.SpecificSettings.Formals;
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
using Soltenor.Utilities.Numbers;
using Soltenor.Utilities.Regexes;
using static Soltenor.Utilities.Regexes.RegexUtils;

namespace Soltenor.Formal.Checks.Numbers
{
    #region Analyzer
    
    
        
    /// <summary>
    /// Inserts the group separator after the first digit of a bare four-digit number, so "1234"
    /// with "," becomes "1,234" and "-1234" becomes "-1,234". The analyzer runs it only on the
    /// target text, so an ungrouped four-digit target can compare equal to a grouped expected form.
    /// </summary>
    internal class DoNotRequireGroupSeparatorForThousandsNumberConverter : INumberFormattingConverter
    {
        private readonly string _groupSeparator;

        public DoNotRequireGroupSeparatorForThousandsNumberConverter(string groupSeparator)
        {
            _groupSeparator = groupSeparator;
        }

        public string Apply(string number)
        {
            // The sign test uses the normalized text, but firstChar keeps the original minus
            // character so the output preserves it. First() throws on an empty string, so callers
            // must pass at least one character.
            var isNegative = number.NormalizedMinusSigns().First() == '-';
            var firstChar = number.First();
            var finalNumber = isNegative ? number.Substring(1) : number;
            // Only exactly four characters that are all digits qualify; a number that already
            // contains the separator, or that has a decimal part, passes through unchanged.
            if (!string.IsNullOrEmpty(_groupSeparator) && finalNumber.Length == 4)
            {
                if (finalNumber.Count(char.IsDigit) == finalNumber.Length && !finalNumber.Contains(_groupSeparator))
                {
                    finalNumber = finalNumber.Insert(1, _groupSeparator);
                }
            }
            return isNegative ? firstChar + finalNumber : finalNumber;
        }
    }

    /// <summary>
    /// Replaces the number with its NormalizedSpaces form, so spacing differences stop counting as
    /// formatting differences.
    /// </summary>
    internal class NoStrictSpacingNumberConverter : INumberFormattingConverter
    {
        public string Apply(string number)
        {
            return number.NormalizedSpaces();
        }
    }
    
    /// <summary>
    /// Strips leading zeros but keeps one zero before a separator or when nothing is left. For
    /// example "007" gives "7", "000" gives "0", and "00.5" trims to ".5", which becomes "0.5"
    /// because its first character is not a digit.
    /// </summary>
    internal class AllowLeadingZerosNumberConverter : INumberFormattingConverter
    {
        public string Apply(string number)
        {
            var value = number.TrimStart('0');
            return value.Length > 0 && !char.IsDigit(value[0]) ? "0" + value : value.Length > 0 ? value : "0";
        }
    }

    /// <summary>
    /// Describes one reported number: its range in the target segment, the text as found, and the
    /// text proposed to replace it.
    /// </summary>
    internal class NumberFormattingIssue
    {
        public SegmentRange Range { get; }
        public string Text { get; }
        public string Replacement { get; }

        public NumberFormattingIssue(SegmentRange range, string text, string replacement)
        {
            Range = range;
            Text = text;
            Replacement = replacement;
        }
    }
    
    internal class NumberFormattingAnalyzer
    {
        /// <summary>
        /// The converter chain applied to the number as written in the target.
        /// </summary>
        private readonly INumberFormattingConverter[] _filters;
        /// <summary>
        /// The converter chain applied to the expected formatting. It differs from _filters only in
        /// the thousands-separator step.
        /// </summary>
        private readonly INumberFormattingConverter[] _validFilters;

        private readonly List<Term> _terms;
        private readonly Regex _untranslatablesRegex;

        /// <summary>
        /// Patterns whose matches hide any number found inside them.
        /// </summary>
        private readonly List<Regex> _exclusions = new List<Regex>(RegexUtils.Numbers.GetNumbersExclusionRegexes());
        private readonly NumberFormatInfo _targetNumberFormat;
        private readonly NumberFormatInfo _sourceNumberFormat;
        private readonly NumbersSettings _settings;
        private readonly bool _categorizeBySource;

        private const int MinYear = 1500;
        private const int MaxYear = 2100;

        public NumberFormattingAnalyzer(NumbersSettings settings, List<Term> terms, List<string> untranslatables, NumberFormatInfo targetNumberFormatInfo, NumberFormatInfo sourceNumberFormatInfo, bool categorizeBySource)
        {
            // Categorizing by source needs a source format to parse source numbers, so it is
            // switched off when none is given.
            _categorizeBySource = categorizeBySource && sourceNumberFormatInfo != null;
            _filters = GetConverters(settings, targetNumberFormatInfo, false).ToArray();
            _validFilters = GetConverters(settings, targetNumberFormatInfo, true).ToArray();
            _terms = terms;
            _untranslatablesRegex = BuildUntranslatablesRegex(untranslatables);
            _settings = settings;
            _targetNumberFormat = targetNumberFormatInfo;
            _sourceNumberFormat = sourceNumberFormatInfo;
        }

        /// <summary>
        /// Builds one alternation of the untranslatables that contain something FuzzyRealNumber
        /// matches; entries with no number cannot hide one. Duplicates are removed, and longer
        /// entries come first so that, at a shared start position, the longer literal wins over its
        /// prefix. Returns null when nothing qualifies, which tells ExtractNumberMatches to skip
        /// blanking.
        /// </summary>
        private static Regex BuildUntranslatablesRegex(List<string> untranslatables)
        {
            if (untranslatables == null || untranslatables.Count == 0)
            {
                return null;
            }

            var alternation = untranslatables
                .Where(u => !string.IsNullOrEmpty(u))
                .Where(u => RegexUtils.Numbers.FuzzyRealNumber.IsMatch(u))
                .Distinct()
                .OrderByDescending(u => u.Length)
                .Select(Regex.Escape)
                .ToList();

            if (alternation.Count == 0)
            {
                return null;
            }

            var pattern = string.Join("|", alternation);
            return new Regex(pattern, RegexOptions.Compiled);
        }

        /// <summary>
        /// Converters are yielded in a fixed order, and the analyzer applies them in that order.
        /// Leading zeros are stripped first, so "01234" becomes "1234" before the four-digit step
        /// can group it. The two SkipLess10000 converters go to different chains: the valid chain
        /// gets the group-separator remover, and the target chain gets the inserter.
        /// </summary>
        private static IEnumerable<INumberFormattingConverter> GetConverters(NumbersSettings settings, NumberFormatInfo formatInfo, bool forValidFormatting)
        {
            if (settings.AllowZerosAheadNumbers.Value)
            {
                yield return new AllowLeadingZerosNumberConverter();
            }

            if (settings.SkipLess10000.Value && forValidFormatting)
            {
                yield return new RemoveValidGroupSeparatorForThousandsNumberConverter(formatInfo.NumberGroupSeparator);
            }

            if (!settings.StrictSpacing.Value)
            {
                yield return new NoStrictSpacingNumberConverter();
            }

            if (settings.SkipLess10000.Value && !forValidFormatting)
            {
                yield return new DoNotRequireGroupSeparatorForThousandsNumberConverter(formatInfo.NumberGroupSeparator);
            }
        }

        /// <summary>
        /// Returns one issue per target number that fails the formatting comparison and is not
        /// protected by a term. Source text is read only when a source format exists.
        /// </summary>
        public List<NumberFormattingIssue> FindIssues(ITranslationUnit unit)
        {
            var targetSegmentView = unit.Target.Views.PreserveTags;

            var targetMatches = ExtractNumberMatches(targetSegmentView);

            HashSet<string> sourceMatchValues = null;
            Dictionary<decimal, SourceNumberCategory> sourceCategories = null;
            if (_sourceNumberFormat != null)
            {
                var sourceMatches = ExtractNumberMatches(unit.Source.Views.PreserveTags);
                // Ordinal comparison of exact source text, used to tell whether a target number
                // was copied verbatim from the source.
                sourceMatchValues = new HashSet<string>(sourceMatches.Select(m => m.Value), StringComparer.Ordinal);
                if (_categorizeBySource)
                {
                    sourceCategories = CategorizeSourceNumbers(sourceMatches);
                }
            }

            var matches = new List<Tuple<Match, string>>();
            foreach (var targetMatch in targetMatches)
            {
                // A target number is skipped when its parsed value equals a source number
                // categorized as Code or Year. Such numbers are left as written, whatever the
                // target culture expects.
                if (sourceCategories != null && TryGetSourceCategory(targetMatch.Value, sourceCategories, out var category)
                    && (category == SourceNumberCategory.Code || category == SourceNumberCategory.Year))
                {
                    continue;
                }

                // Numbers copied from the source get their expected formatting derived from the
                // source format into the target format, not by reading them as target-format text.
                var copiedFromSource = sourceMatchValues != null && sourceMatchValues.Contains(targetMatch.Value);
                var match = CheckStandardFormatting(targetMatch, copiedFromSource);

                if (match != null)
                {
                    matches.Add(match);
                }
            }

            // Term filtering runs after all formatting checks and removes entries from matches in
            // place.
            FilterMathes(targetSegmentView, matches);

            // Match indices refer to the view text, which keeps its length through untranslatable
            // blanking, so GetRange maps them back to segment ranges.
            return matches.Select(x => new NumberFormattingIssue(targetSegmentView.GetRange(x.Item1.Index, x.Item1.Length), x.Item1.Value, x.Item2)).ToList();
        }


        public List<SegmentRangeMatch> GetNumbers(ISegment segment)
        {
            var segmentView = segment.Views.PreserveTags;
            var matches = ExtractNumberMatches(segmentView);

            return matches.Select(m => new SegmentRangeMatch(segmentView.GetRange(m.Index, m.Length), m.Value)).ToList();
        }

        /// <summary>
        /// Exclusion matches are taken on the original view, while numbers are searched in a copy
        /// where untranslatables are overwritten.
        /// </summary>
        private List<Match> ExtractNumberMatches(ISegmentView view)
        {
            var exclusionMatches = _exclusions.SelectMany(r => view.GetMatches(r)).ToList();

            var originalText = view.Text;

            string workingText;
            if (_untranslatablesRegex != null)
            {
                var builder = new StringBuilder(originalText);
                var skipMatches = _untranslatablesRegex.Matches(originalText);
                foreach (Match skipMatch in skipMatches)
                {
                    // Each untranslatable is replaced by the same number of spaces. Every later
                    // match index therefore still lines up with the original text. For example,
                    // blanking a four-character untranslatable at index 0 leaves a number at index
                    // 11 still at index 11.
                    builder.Replace(skipMatch.Value, new string(' ', skipMatch.Length), skipMatch.Index, skipMatch.Length);
                }

                workingText = builder.ToString();
            }
            else
            {
                workingText = originalText;
            }

            // Empty matches are discarded, as is any number that IsSubMatch places inside an
            // exclusion match.
            return RegexUtils.Numbers.FuzzyRealNumber.Matches(workingText).OfType<Match>().Where(m => !string.IsNullOrEmpty(m.Value)).Where(m => exclusionMatches.All(r => !m.IsSubMatch(r))).ToList();
        }

        /// <summary>
        /// Maps each parsable source value to a category. Values that fail to parse are skipped.
        /// When a value occurs several times, the first occurrence decides its category.
        /// </summary>
        private Dictionary<decimal, SourceNumberCategory> CategorizeSourceNumbers(List<Match> sourceMatches)
        {
            var categories = new Dictionary<decimal, SourceNumberCategory>();
            foreach (var match in sourceMatches)
            {
                decimal value;
                try
                {
                    value = match.Value.GetNumber(_sourceNumberFormat);
                }
                catch
                {
                    continue;
                }

                if (!categories.ContainsKey(value))
                {
                    categories[value] = CategorizeNumber(match.Value, value, _sourceNumberFormat);
                }
            }

            return categories;
        }

        /// <summary>
        /// Tests run in order. A decimal separator gives Decimal, then a group separator gives
        /// Formatted, then five or more digits give Code, then four digits give Year or Number, and
        /// anything shorter is Plain. For example, "12345" is Code, "2023" is Year, and "4096" is
        /// Number because it exceeds MaxYear.
        /// </summary>
        private static SourceNumberCategory CategorizeNumber(string raw, decimal value, NumberFormatInfo format)
        {
            var hasDecimalSeparator = raw.Contains(format.NumberDecimalSeparator);
            var hasGroupSeparator = !string.IsNullOrEmpty(format.NumberGroupSeparator) && raw.Contains(format.NumberGroupSeparator);

            if (hasDecimalSeparator)
            {
                return SourceNumberCategory.Decimal;
            }

            if (hasGroupSeparator)
            {
                return SourceNumberCategory.Formatted;
            }

            var digitCount = raw.Count(char.IsDigit);
            if (digitCount >= 5)
            {
                return SourceNumberCategory.Code;
            }

            if (digitCount == 4)
            {
                return IsYear(value) ? SourceNumberCategory.Year : SourceNumberCategory.Number;
            }

            return SourceNumberCategory.Plain;
        }

        /// <summary>
        /// A year is a whole number from MinYear to MaxYear inclusive.
        /// </summary>
        private static bool IsYear(decimal value)
        {
            return value == decimal.Truncate(value) && value >= MinYear && value <= MaxYear;
        }

        /// <summary>
        /// Parses the target text with the target format so that "1.234" in one culture can meet
        /// "1,234" in the other by value. A parse failure returns false, meaning no category
        /// applies.
        /// </summary>
        private bool TryGetSourceCategory(string targetRaw, Dictionary<decimal, SourceNumberCategory> sourceCategories, out SourceNumberCategory category)
        {
            category = SourceNumberCategory.Plain;
            try
            {
                var value = targetRaw.GetNumber(_targetNumberFormat);
                return sourceCategories.TryGetValue(value, out category);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null when the target matches either the expected formatting or that formatting
        /// after the valid-chain converters. Otherwise it returns the match paired with the valid
        /// formatting as its replacement.
        /// </summary>
        private Tuple<Match, string> CheckStandardFormatting(Match targetMatch, bool copiedFromSource)
        {
            // Target text goes through the target chain and then minus normalization before the
            // comparison.
            var targetMatchFormatting = GetFormatting(targetMatch.Value).NormalizedMinusSigns();
            var formattingInformation = copiedFromSource ? targetMatch.Value.GetFormatting(_sourceNumberFormat, _targetNumberFormat) : targetMatch.Value.GetFormatting(_targetNumberFormat);
            var validFormatting = GetValidFormatting(formattingInformation);

            if (targetMatchFormatting == formattingInformation || targetMatchFormatting == validFormatting)
            {
                return null;
            }

            // With leading zeros allowed, the zeros the writer used are added back to the
            // replacement. For example, a target starting with "00" and a replacement with no
            // leading zero gets "00" prefixed.
            if (_settings.AllowZerosAheadNumbers.Value)
            {
                var leftMatches = targetMatch.Value.TakeWhile(c => c =='0').Count();
                var leftValid = validFormatting.TakeWhile(c => c == '0').Count();
                var zcount = leftMatches - leftValid;
                if (zcount > 0)
                {
                    validFormatting = new string('0', zcount) + validFormatting;
                }
            }
            return new Tuple<Match, string>(targetMatch, validFormatting);
        }


        /// <summary>
        /// Drops a flagged number when a term's correct translation containing it is found in the
        /// space-normalized text and the number's match lies within that occurrence. Iteration runs
        /// over a copy because entries are removed from matches during the loop. A second Remove of
        /// the same entry is harmless.
        /// </summary>
        private void FilterMathes(ISegmentView targetSegmentView, List<Tuple<Match, string>> matches)
        {
            var normalizedVersionOfText =targetSegmentView.Text.NormalizedSpaces();

            foreach (var match in matches.ToList())
            {
                // Only terms with a translation containing the number's text are considered.
                var terms = _terms.Where(t => t.CorrectTranslations.Any(c => c.Contains(match.Item1.Value))).ToList();

                foreach (var term in terms)
                {
                    var termMatches = term.CorrectTranslations
                        .Where(c => c.Contains(match.Item1.Value))
                        .Select(t => t.NormalizedSpaces())
                        .Select(t => new Regex(Regex.Escape(t)))
                        .Select(r => r.Match(normalizedVersionOfText))
                        .Where(m => m.Length > 0);

                    if (termMatches.Any(m => match.Item1.IsSubMatch(m)))
                    {
                        matches.Remove(match);
                    }
                }
            }
        }

        private string GetFormatting(string number)
        {
            // Folds the target chain left to right in the order GetConverters produced it.
            return _filters.Aggregate(number, (x, filter) => filter.Apply(x));
        }

        private string GetValidFormatting(string number)
        {
            // Folds the valid chain the same way over the expected formatting.
            return _validFilters.Aggregate(number, (x, filter) => filter.Apply(x));
        }

    }
    #endregion

    
    #region Factory    **************************************************************************************************************************
    [Export(typeof(ICheckFactory))]
    internal class NumberFormattingCheckFactory : CommonCheckFactory
    {
        private readonly ICustomIgnoresService _ignores;

        /// <summary>
        /// The factory is active only when number formatting checking is enabled in settings.
        /// </summary>
        public override bool IsActive => Settings.Formal.Numbers.IsFormattingEnabled.Value;

        [ImportingConstructor]
        public NumberFormattingCheckFactory(IAppSettingsService settingsService, ICustomIgnoresService ignores) : base(settingsService)
        {
            _ignores = ignores;
        }

        public override ICheck CreateCheck(CheckCriteria criteria)
        {
            return new NumberFormattingCheck(CreateAnalyzer(Settings, criteria), _ignores);
        }

        /// <summary>
        /// Builds the target and source NumberFormatInfo objects from each culture's configured
        /// decimal sign and group separator. Categorizing by source then follows the
        /// FormattingBasedOnSource setting. The method is static and internal, so it can build an
        /// analyzer without a factory instance.
        /// </summary>
        internal static NumberFormattingAnalyzer CreateAnalyzer(Soltenor.Core.AppSettings.Interfaces.ISettingsContainer settings, CheckCriteria criteria)
        {
            var targetNumberSettings = settings.GetCultureSettings(criteria.Languages.Target).Numbers;
            var targetNumberFormat = criteria.Languages.Target.GetNumberFormat(targetNumberSettings.DecimalSign.Value.ToString(), targetNumberSettings.GroupSeparator.Value.ToString());

            var sourceNumberSettings = settings.GetCultureSettings(criteria.Languages.Source).Numbers;
            var sourceNumberFormat = criteria.Languages.Source.GetNumberFormat(sourceNumberSettings.DecimalSign.Value.ToString(), sourceNumberSettings.GroupSeparator.Value.ToString());

            return new NumberFormattingAnalyzer(settings.Formal.Numbers, settings.Terminology.Terms.Value, settings.Formal.Untranslatables.UntranslatablesList.Value, targetNumberFormat, sourceNumberFormat, settings.Formal.Numbers.FormattingBasedOnSource.Value);
        }

        public override IReadOnlyList<Guid> GetProducedErrorKindIds()
        {
            return new[]
            {
                ErrorKind.Formal.Numbers.InvalidNumberFormatting.Id
            };
        }
    }
    
    #endregion

    #region Check ********************************************************************************************************************
    
    internal class NumberFormattingCheck : BaseCheck
    {
        private readonly NumberFormattingAnalyzer _analyzer;
        private readonly ICustomIgnoresService _ignores;

        /// <summary>
        /// Convenience constructor that turns on source categorization whenever a source format is
        /// supplied.
        /// </summary>
        public NumberFormattingCheck(NumbersSettings settings, List<Term> terms, List<string> untranslatables, NumberFormatInfo targetNumberFormatInfo, NumberFormatInfo sourceNumberFormatInfo, ICustomIgnoresService ignores)
            : this(settings, terms, untranslatables, targetNumberFormatInfo, sourceNumberFormatInfo, sourceNumberFormatInfo != null, ignores)
        {
        }

        public NumberFormattingCheck(NumbersSettings settings, List<Term> terms, List<string> untranslatables, NumberFormatInfo targetNumberFormatInfo, NumberFormatInfo sourceNumberFormatInfo, bool categorizeBySource, ICustomIgnoresService ignores)
            : this(new NumberFormattingAnalyzer(settings, terms, untranslatables, targetNumberFormatInfo, sourceNumberFormatInfo, categorizeBySource), ignores)
        {
        }

        public NumberFormattingCheck(NumberFormattingAnalyzer analyzer, ICustomIgnoresService ignores)
        {
            _analyzer = analyzer;
            _ignores = ignores;
        }

        /// <summary>
        /// Yields at most one error per unit, covering every issue the ignore service does not
        /// suppress.
        /// </summary>
        protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
        {
            var issues = _analyzer.FindIssues(unit);
            if (!issues.Any())
            {
                yield break;
            }

            var shouldMarkAsNoError = false;
            string matchedRuleName = null;
            var notIgnored = new List<NumberFormattingIssue>();
            foreach (var issue in issues)
            {
                // Each issue's range is checked separately against the custom ignore rules for
                // this error kind.
                var result = _ignores.ShouldBeIgnored(unit, ErrorKind.Formal.Numbers.InvalidNumberFormatting, null, issue.Range);
                if (!result.IsIgnored)
                {
                    notIgnored.Add(issue);
                }

                // An issue that is itself ignored can still request marking as no error. The rule
                // name comes from the first issue that made that request.
                if (result.ShouldMarkAsNoError)
                {
                    shouldMarkAsNoError = true;
                    matchedRuleName = matchedRuleName ?? result.MatchedRuleName;
                }
            }

            if (notIgnored.Any())
            {
                var ranges = notIgnored.Select(x => x.Range).ToList();
                var replacements = notIgnored.Select(x => x.Replacement).ToList();

                // One fixer replaces every remaining range with its proposed text. The ranges and
                // replacements lists are built from the same sequence, so their positions
                // correspond.
                var fixer = new ReplaceTextFixer(unit.Target, ranges, replacements);
                // Only an editable target gets a fixable error; otherwise a plain error with the
                // same ranges is produced.
                var error = unit.Target.IsEditable
                    ? CheckErrorFactory.CreateFixable(ErrorKind.Formal.Numbers.InvalidNumberFormatting, unit, null, ranges, fixer)
                    : CheckErrorFactory.CreateCommon(ErrorKind.Formal.Numbers.InvalidNumberFormatting, unit, null, ranges);

                // The error is auto-ignored when any issue asked for no-error marking. If every
                // issue was ignored, nothing is yielded, and the marking request is dropped.
                if (shouldMarkAsNoError)
                {
                    error.SetAutoIgnored(matchedRuleName);
                }

                yield return error;
            }
        }
    }
    
    #endregion
    
    #region Range Factory
    
       /// <summary>
       /// Builds number-range checks using the range sign and spacing rule of the target culture,
       /// plus the global strict-matching setting.
       /// </summary>
       [Export(typeof(ICheckFactory))]
    internal class NumberRangeCheckFactory : CommonCheckFactory
    {
        private readonly ICustomIgnoresService _ignores;

        public override bool IsActive => Settings.Formal.Numbers.NumberRange.Value;

        [ImportingConstructor]
        public NumberRangeCheckFactory(IAppSettingsService settingsService, ICustomIgnoresService ignores) : base(settingsService)
        {
            _ignores = ignores;
        }

        public override ICheck CreateCheck(CheckCriteria criteria)
        {
            // The range sign setting is converted to a string because NumberRangeCheck takes it as
            // text.
            var rangeSign = Settings.GetCultureSettings(criteria.Languages.Target).Numbers.RangeSign.Value.ToString();
            var spaceNeeded = Settings.GetCultureSettings(criteria.Languages.Target).Numbers.RangeSpaceNeeded.Value;
            return new NumberRangeCheck(rangeSign, spaceNeeded, Settings.Formal.Numbers.StrictRangeSignMatches.Value, _ignores);
        }

        public override IReadOnlyList<Guid> GetProducedErrorKindIds()
        {
            return new[]
            {
                ErrorKind.Formal.Numbers.InvalidNumberRange.Id
            };
        }
    }
    
    #endregion
  }
