/*
 * Creates a check, active while the multiple-spacing setting is on, that reports runs of
 * consecutive spacing in the target, read with tags omitted and locks cleaned. Target runs are
 * always fed to a StringDiffer. Source runs are fed too unless the ignore-source option is on, and
 * the target differences it returns are then filtered through the custom ignore service. The
 * remaining runs become one error whose fixer collapses each run to its first character. The check
 * holds a single differ instance and feeds it again on every call.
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
using Soltenor.Core.Segments.Differs;
using Soltenor.Core.Segments.Fixers;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.PunctuationAndSpaces
{
    [Export(typeof(ICheckFactory))]
    class MultipleSpacingCheckFactory : CommonCheckFactory
    {
        private readonly ICustomIgnoresService _customIgnoresService;

        public override bool IsActive => Settings.Formal.Punctuations.MultipleSpacing.Value;

        [ImportingConstructor]
        public MultipleSpacingCheckFactory(IAppSettingsService settingsService, ICustomIgnoresService customIgnoresService) : base(settingsService)
        {
            _customIgnoresService = customIgnoresService;
        }

        public override ICheck CreateCheck(CheckCriteria criteria)
        {
            // The option is captured when the check is created; changing it later affects only
            // checks created afterwards.
            return new MultipleSpacingCheck(Settings.Formal.Punctuations.IgnoreSourceMultipleSpacing.Value, _customIgnoresService);
        }

        public override IReadOnlyList<Guid> GetProducedErrorKindIds()
        {
            return new[] { ErrorKind.Formal.Punctuations.MultipleSpacingInSuccession.Id };
        }
    }

    class MultipleSpacingCheck : BaseCheck
    {
        private readonly ICustomIgnoresService _customIgnoresService;
        
        private readonly bool _ignoreSourceMultipleSpacing;
        /// <summary>
        /// One differ per check instance; RecheckTu adds the current unit's matches to it on each
        /// call.
        /// </summary>
        private readonly StringDiffer _differ;
        
        public MultipleSpacingCheck(bool ignoreSourceMultipleSpacing, ICustomIgnoresService customIgnoresService)
        {
            _ignoreSourceMultipleSpacing = ignoreSourceMultipleSpacing;
            _customIgnoresService = customIgnoresService;
            _differ = new StringDiffer();
        }

        protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
        {
            List<SegmentRangeMatch> targetMatches = unit.Target.Views.OmitTagsCleanLocks.GetRangeMatches(RegexUtils.Text.MultipleSpacing);
            _differ.AddTarget(targetMatches);

            // When source runs are not added, the differences come from the target matches alone.
            if (!_ignoreSourceMultipleSpacing)
            {
                List<SegmentRangeMatch> sourceMatches = unit.Source.Views.OmitTagsCleanLocks.GetRangeMatches(RegexUtils.Text.MultipleSpacing);
                _differ.AddSource(sourceMatches);
            }

            bool markAsNoError = false;
            string matchedRuleName = null;

            List<SegmentRangeMatch> errorRanges = _differ.GetTargetDifferences().Where(x =>
                {
                    IgnoreResult ignore = _customIgnoresService.ShouldBeIgnored(unit, ErrorKind.Formal.Punctuations.MultipleSpacingInSuccession, null, x);
                    if (ignore.ShouldMarkAsNoError)
                    {
                        markAsNoError = true;
                        // Only the first matching rule name is kept.
                        matchedRuleName = matchedRuleName ?? ignore.MatchedRuleName;
                    }
                    return !ignore.IsIgnored;
                })
                .ToList();
            if (errorRanges.Any())
            {
                CheckError checkError = CreateCheckError(unit, errorRanges);
                if (markAsNoError)
                {
                    checkError.SetAutoIgnored(matchedRuleName);
                }
                yield return checkError;
            }
        }
        
        /// <summary>
        /// Builds the fixer and error from the filtered runs. The fixer is attached only when the
        /// target is editable.
        /// </summary>
        private static CheckError CreateCheckError(ITranslationUnit unit, List<SegmentRangeMatch> ranges)
        {
            List<SegmentRange> rangeList = ranges.ToList<SegmentRange>();
            // Each run is replaced by its first character, so three spaces become one space, and a
            // tab followed by spaces becomes the tab.
            List<string> replaceValues = ranges.Select(x => x.Value[0].ToString()).ToList();
            ReplaceTextFixer fixer = new ReplaceTextFixer(unit.Target, rangeList, replaceValues);

            return unit.Target.IsEditable
                ? CheckErrorFactory.CreateFixable(ErrorKind.Formal.Punctuations.MultipleSpacingInSuccession, unit, null, rangeList, fixer)
                : CheckErrorFactory.CreateCommon(ErrorKind.Formal.Punctuations.MultipleSpacingInSuccession, unit, null, rangeList);
        }
    }
}
