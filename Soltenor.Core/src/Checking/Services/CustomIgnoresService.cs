/*
 * Decides whether a check error reported on a translation unit should be suppressed or marked,
 * using ignore rules stored in app settings. ShouldBeIgnored picks the rules for the error's kind.
 * For each rule, IsUnitIgnored scores every named entry through GetEntryResult, which searches
 * source and target and compares the hits with the highlighted ranges. The entry results are
 * passed by name to a boolean expression parser along with the rule's expression text, and a rule
 * matches when that expression is true. Settings are read fresh from the settings service on every
 * call, and the service holds no state of its own.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.AppSettings.Enums;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Services.CustomIgnoresParsing.Parsers;
using Soltenor.Core.Checking.Services.Searchers;
using Soltenor.Core.Segments;

namespace Soltenor.Core.Checking.Services
{
    [Export(typeof(ICustomIgnoresService))]
    internal class CustomIgnoresService : ICustomIgnoresService
    {
        private readonly IAppSettingsService _settingsService;
        private readonly ISearchManager _searchManager;
        private readonly IBooleanExpressionsParser _expressionsParser;

        [ImportingConstructor]
        public CustomIgnoresService(IAppSettingsService settingsService, ISearchManager searchManager
            , IBooleanExpressionsParser expressionsParser)
        {
            _settingsService = settingsService;
            _searchManager = searchManager;
            _expressionsParser = expressionsParser;
        }

        public IgnoreResult ShouldBeIgnored(ITranslationUnit unit, CheckErrorKind kind, SegmentRange sourceHighlight
            , SegmentRange targetHighlight)
        {
            // A missing unit or error kind gives a not-ignored result before any settings are
            // read.
            if (kind == null || unit == null)
            {
                return IgnoreResult.False;
            }
            
            var settings = _settingsService.Settings.CustomIgnore;
            if (!settings.IsCustomIgnoreEnabled.Value)
            {
                return IgnoreResult.False;
            }

            var rules = settings.IgnoreRules.Value;
            if (rules == null)
            {
                return IgnoreResult.False;
            }

            // Only rules whose error kind id equals the reported kind's id and whose expression is
            // non-empty are kept. Every kept rule is then fully evaluated rather than stopping at
            // the first match, because the source and target flags are combined across all
            // matching rules.
            var found = rules.Where
                (
                    (CustomIgnoreRule x) =>
                    {
                        if (x == null || x.ErrorKind?.Value == null || x.ErrorKind.Value.Id != kind.Id)
                        {
                            return false;
                        }

                        return !string.IsNullOrEmpty(x.Expression?.Value);
                    }
                )
                .ToList()
                .Select(r => new { Rule = r, Result = IsUnitIgnored(r, unit, sourceHighlight, targetHighlight) })
                .Where(x => x.Result.IsIgnored).ToList();
            
            if (!found.Any())
            {
                return IgnoreResult.False;
            }

            // Only the RemoveFromReport mode sets IsIgnored, and only MarkAsNoError sets
            // ShouldMarkAsNoError. Any other mode leaves both false even when rules matched.
            var ignoreMode = settings.IgnoreMode.Value;

            // MatchedRuleName comes from the first matching rule in settings order. For example,
            // if rule A matches in source and rule B matches in target, the name is A's and both
            // found flags are true.
            return new IgnoreResult
            {
                IsIgnored = ignoreMode.Equals(CustomIgnoreMode.RemoveFromReport),
                ShouldMarkAsNoError = ignoreMode.Equals(CustomIgnoreMode.MarkAsNoError),
                MatchedRuleName = found.First().Rule.Name.Value,
                FoundIgnoreInSource = found.Any(x => x.Result.FoundIgnoreInSource),
                FoundIgnoreInTarget = found.Any(x => x.Result.FoundIgnoreInTarget)
            };
        }

        private IgnoreResult IsUnitIgnored(CustomIgnoreRule rule, ITranslationUnit unit, SegmentRange sourceHighlight
            , SegmentRange targetHighlight)
        {
            var ignoreEntries = _settingsService.Settings.CustomIgnore.IgnoreEntries.Value;
            // A rule without an Id cannot be linked to any entries, so it never matches.
            if (ignoreEntries == null || rule?.Id == null)
            {
                return IgnoreResult.False;
            }
            
            var ruleId = rule.Id.Value;
            // Entries belong to a rule through their RuleId. Unnamed entries are dropped because
            // the expression refers to entries by name.
            var entriesInRule = ignoreEntries
                .Where(e => e?.RuleId?.Value == ruleId && !string.IsNullOrEmpty(e.EntryName?.Value))
                .ToList();

            // ToDictionary throws ArgumentException if two entries of the same rule share a name.
            // Each entry runs its own search here, even if the expression never uses that entry.
            var expressionValues = entriesInRule.ToDictionary
                (
                    en => en.EntryName.Value.ToString(),
                    en => GetEntryResult(en, unit, sourceHighlight, targetHighlight)
                );
            
            // The parser receives only each entry's IsIgnored value, keyed by entry name, so the
            // rule expression is evaluated over those named booleans.
            var boolResult = _expressionsParser
                .CalculateExpressionValue
                (
                    rule.Expression.Value,
                    expressionValues.ToDictionary(x => x.Key, y => y.Value.IsIgnored)
                );

            if (!boolResult)
            {
                return IgnoreResult.False;
            }

            // The found flags are ORed over all entries of the rule, including entries whose own
            // IsIgnored was false.
            return new IgnoreResult
            {
                FoundIgnoreInSource = expressionValues.Values.Any(x => x.FoundIgnoreInSource),
                FoundIgnoreInTarget = expressionValues.Values.Any(x => x.FoundIgnoreInTarget),
                IsIgnored = true
            };
        }

        /// <summary>
        /// Scores one entry: it searches the unit with the entry's per-side options, then checks
        /// where the hits lie relative to the highlights according to the entry's position setting.
        /// </summary>
        private IgnoreResult GetEntryResult(CustomIgnoreEntry entry, ITranslationUnit unit
            , SegmentRange sourceHighlight, SegmentRange targetHighlight)
        {
            var searchOptions = CreateSearchOptions(entry);
            var sourceSearchOptions = searchOptions.Item1;
            var targetSearchOptions = searchOptions.Item2;

            // An entry with no source or target pattern never matches.
            if (sourceSearchOptions.IsEmpty && targetSearchOptions.IsEmpty)
            {
                return IgnoreResult.False;
            }
            
            var result = _searchManager.Search(unit, entry.CheckType.Value, sourceSearchOptions
                , targetSearchOptions);
            
            if (result == null)
            {
                return IgnoreResult.False;
            }

            var (sourceFound, targetFound) = (false, false);

            // A position value outside the four handled cases leaves both sides not found.
            switch (entry.Position.Value)
            {
                case CustomIgnorePosition.InsideHighlighting:
                    // A hit counts here only if it lies within the highlighted range.
                    sourceFound = result.Source.Any(x => x.IncludedIn(sourceHighlight));
                    targetFound = result.Target.Any(x => x.IncludedIn(targetHighlight));
                    break;

                case CustomIgnorePosition.IgnoreHighlighting:
                    // A hit counts here if it covers the highlighted range. When no highlight is
                    // given and the search finds nothing, the side also counts as found.
                    sourceFound = result.Source.Any(x => x.Contains(sourceHighlight))
                                  || (sourceHighlight == null && result.Source.Count == 0); //empty string
                    targetFound = result.Target.Any(x => x.Contains(targetHighlight))
                                  || (targetHighlight == null && result.Target.Count == 0);
                    break;

                case CustomIgnorePosition.BeforeHighlighting:
                    // Precedes and Follows are also given the full side text of the unit along
                    // with the highlight.
                    sourceFound = result.Source.Any(x => x.Precedes(sourceHighlight, unit.Source))
                                  || (sourceHighlight == null && result.Source.Count == 0); //empty string
                    targetFound = result.Target.Any(x => x.Precedes(targetHighlight, unit.Target))
                                  || (targetHighlight == null && result.Target.Count == 0);
                    break;

                case CustomIgnorePosition.AfterHighlighting:
                    sourceFound = result.Source.Any(x => x.Follows(sourceHighlight, unit.Source))
                                  || (sourceHighlight == null && result.Source.Count == 0); //empty string
                    targetFound = result.Target.Any(x => x.Follows(targetHighlight, unit.Target))
                                  || (targetHighlight == null && result.Target.Count == 0);
                    break;
            }

            // A side with an empty pattern is treated as satisfied. For example, an entry with an
            // empty source pattern and a target hit is ignored; if both patterns are set, both
            // sides must be found.
            var isIgnored = (sourceSearchOptions.IsEmpty || sourceFound)
                            && (targetSearchOptions.IsEmpty || targetFound);

            return new IgnoreResult(isIgnored, sourceFound, targetFound);
        }

        /// <summary>
        /// Maps the entry's source and target settings one-to-one onto two SearchOptions, returned
        /// in the order (source, target).
        /// </summary>
        private static Tuple<SearchOptions, SearchOptions> CreateSearchOptions(CustomIgnoreEntry entry)
        {
            var sourceSearchOptions = new SearchOptions
            {
                CaseSensitive = entry.SourceEntrySettings.IsCaseSensitive.Value,
                IsRegex = entry.SourceEntrySettings.IsRegularExpression.Value,
                PowerSyntax = entry.SourceEntrySettings.PowerSyntax.Value,
                WholeWords = entry.SourceEntrySettings.WholeWords.Value,
                IncludeTags = entry.SourceEntrySettings.IncludeTags.Value,
                Pattern = entry.SourceEntrySettings.Expression.Value
            };

            var targetSearchOptions = new SearchOptions
            {
                CaseSensitive = entry.TargetEntrySettings.IsCaseSensitive.Value,
                IsRegex = entry.TargetEntrySettings.IsRegularExpression.Value,
                PowerSyntax = entry.TargetEntrySettings.PowerSyntax.Value,
                WholeWords = entry.TargetEntrySettings.WholeWords.Value,
                IncludeTags = entry.TargetEntrySettings.IncludeTags.Value,
                Pattern = entry.TargetEntrySettings.Expression.Value
            };

            return new Tuple<SearchOptions, SearchOptions>(sourceSearchOptions, targetSearchOptions);
        }
    }
}
