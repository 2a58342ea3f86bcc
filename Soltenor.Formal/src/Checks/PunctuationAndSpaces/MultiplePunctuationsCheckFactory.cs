/*
 * Creates a check, active while the double-punctuation setting is on, that finds runs of repeated
 * punctuation in the target with tags omitted and locks cleaned. The runs "...", "?!" and "!?" are
 * always allowed. With the as-in-source option, runs that also occur in the source are tolerated
 * while the target has no more of them than the source. The remaining runs are filtered through
 * the custom ignore service. All survivors go into a single error whose fixer shortens each run to
 * its first character.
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
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.PunctuationAndSpaces
{
    [Export(typeof(ICheckFactory))]
    class MultiplePunctuationsCheckFactory : CommonCheckFactory
    {
        private readonly ICustomIgnoresService _customIgnoresService;

        /// <summary>
        /// Read from Settings on every access, so a toggled setting takes effect without rebuilding
        /// the factory.
        /// </summary>
        public override bool IsActive => Settings.Formal.Punctuations.DoublePunctuation.Value;

        [ImportingConstructor]
        public MultiplePunctuationsCheckFactory(IAppSettingsService settingsService, ICustomIgnoresService customIgnoresService) : base(settingsService)
        {
            _customIgnoresService = customIgnoresService;
        }

        public override ICheck CreateCheck(CheckCriteria criteria)
        {
            // The option is read once here, when the check is created; the criteria are not used.
            return new MultiplePunctuationsCheck(Settings.Formal.Punctuations.AsInSourceMultiplePunctuation.Value, _customIgnoresService);
        }
        
        public override IReadOnlyList<Guid> GetProducedErrorKindIds()
        {
            return new[] { ErrorKind.Formal.Punctuations.MultiplePunctuations.Id };
        }
    }

    class MultiplePunctuationsCheck : BaseCheck
    {
        private readonly bool _asInSource;
        private readonly ICustomIgnoresService _customIgnoresService;
        
        public MultiplePunctuationsCheck(bool asInSource, ICustomIgnoresService customIgnoresService)
        {
            _asInSource = asInSource;
            _customIgnoresService = customIgnoresService;
        }

        protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
        {
            List<SegmentRangeMatch> targetPunctuations = unit.Target.Views.OmitTagsCleanLocks.GetRangeMatches(RegexUtils.Text.MultiplePunctuation)
                .Where(x => !IsAllowed(x.Value))
                .ToList();

            if (_asInSource)
            {
                // Counts source runs by their exact text, so "!!" and "!!!" are tallied
                // separately.
                Dictionary<string, int> sourceCounts = unit.Source.Views.OmitTagsCleanLocks.GetMatchesValues(RegexUtils.Text.MultiplePunctuation)
                    .Where(x => !IsAllowed(x))
                    .GroupBy(x => x)
                    .ToDictionary(g => g.Key, g => g.Count());
                Dictionary<string, int> targetCounts = targetPunctuations.GroupBy(x => x.Value)
                    .ToDictionary(g => g.Key, g => g.Count());

                // The counts are compared as a group. Example: source has "!!" once and target has
                // it twice, so 2 > 1 and both target "!!" runs stay flagged, not just the extra
                // one. A run absent from the source is always kept.
                targetPunctuations = targetPunctuations.Where(x => !sourceCounts.TryGetValue(x.Value, out int sourceCount) || targetCounts[x.Value] > sourceCount).ToList();
            }

            bool markAsNoError = false;
            // Becomes true when any kept run was not marked as no error. It then stops the whole
            // error from being auto-ignored.
            bool hasUnmarkedRun = false;
            string matchedRuleName = null;

            targetPunctuations = targetPunctuations.Where(x =>
                {
                    IgnoreResult ignore = _customIgnoresService.ShouldBeIgnored(unit, ErrorKind.Formal.Punctuations.MultiplePunctuations, null, x);
                    if (ignore.ShouldMarkAsNoError)
                    {
                        markAsNoError = true;
                        // Only the first matching rule name is kept for the auto-ignore mark.
                        matchedRuleName = matchedRuleName ?? ignore.MatchedRuleName;
                    }
                    else if (!ignore.IsIgnored)
                    {
                        hasUnmarkedRun = true;
                    }
                    // The lambda sets the flags above as a side effect. The ToList that follows
                    // forces it to run before the flags are read.
                    return !ignore.IsIgnored;
                })
                .ToList();

            if (targetPunctuations.Any())
            {
                List<SegmentRange> ranges = targetPunctuations.ToList<SegmentRange>();
                // Each run is replaced by its first character, e.g. "!!!" becomes "!" and ",;"
                // becomes ",".
                List<string> replacingValues = targetPunctuations.Select(x => x.Value.First().ToString()).ToList();
                ReplaceTextFixer fixer = new ReplaceTextFixer(unit.Target, ranges, replacingValues);
                
                CommonError error = unit.Target.IsEditable
                    ? CheckErrorFactory.CreateFixable(ErrorKind.Formal.Punctuations.MultiplePunctuations, unit, null, ranges, fixer)
                    : CheckErrorFactory.CreateCommon(ErrorKind.Formal.Punctuations.MultiplePunctuations, unit, null, ranges);
                // The error is auto-ignored only if some run was marked as no error and every kept
                // run carried that mark.
                if (markAsNoError && !hasUnmarkedRun)
                {
                    error.SetAutoIgnored(matchedRuleName);
                }
                yield return error;
            }
        }

        private static bool IsAllowed(string value)
        {
            // Exact matches only, so "...." or "!!?" are still reported.
            return value == "..." || value == "?!" || value == "!?";
        }
    }
}
