/*
 * Flags forbidden words in a unit's target text. The MEF-exported factory reports the blacklist's
 * enabled setting through IsActive. It builds either an empty check or a BlacklistedWordsCheck,
 * depending on whether the configured list has entries. The check lowercases each word, finds its
 * whole-word matches in the target and, when source occurrences are allowed, compares that count
 * with the source count. Words whose counts differ contribute every target match to a single
 * error.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text.RegularExpressions;

using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.SpecificSettings.Formals;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Views;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.Blacklist
{
    [Export(typeof(ICheckFactory))]
    internal class BlacklistedWordsCheckFactory : CommonCheckFactory
    {
        public override bool IsActive => Settings.Formal.Blacklist.IsBlacklistEnabled.Value;

        [ImportingConstructor]
        public BlacklistedWordsCheckFactory(IAppSettingsService settingsService) : base(settingsService)
        {
        }

        public override ICheck CreateCheck(CheckCriteria criteria)
        {
            ICheck check;

            // An empty list gets EmptyCheck instead of a BlacklistedWordsCheck with nothing to
            // match; this tests the raw list, before blank entries are dropped.
            if (!Settings.Formal.Blacklist.BlacklistedWords.Value.Any())
            {
                check = new EmptyCheck();
            }
            else
            {
                check = new BlacklistedWordsCheck(Settings.Formal.Blacklist);
            }

            return check;
        }
    }

    internal class BlacklistedWordsCheck : BaseCheck
    {
        private readonly string[] _blacklistedWords;
        private readonly bool _blackListWordsCanAppearsInSource;

        public BlacklistedWordsCheck(BlacklistSettings settings)
        {
            _blackListWordsCanAppearsInSource = settings.WordsCanAppearsInSource.Value;

            // Blank and whitespace-only entries are removed, so a list holding only blanks builds
            // a check that never reports anything.
            _blacklistedWords = settings.BlacklistedWords.Value
                .Where(w => !String.IsNullOrWhiteSpace(w))
                .ToArray();
        }

        protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
        {
            ISegmentView sourceView = unit.Source.Views.PreserveTags;
            ISegmentView targetView = unit.Target.Views.PreserveTags;

            // Worked example: "Foo" becomes "foo"; with source occurrences allowed, two target
            // matches and one source match differ (2≠1), so both target matches are reported,
            // while 2 and 2 report nothing. When not allowed, the source list is empty, so any
            // target match counts.
            var foundWordsMatches = _blacklistedWords
                .Select(x => x.ToLower())
                .Select(w => new
                {
                    w,
                    targetMatches = targetView.GetMatches(RegexUtils.Text.GetWholeWordRegex(w, true, true))
                })
                .Where(a => a.targetMatches.Count > 0)
                .Select(a => new
                {
                    a.w,
                    a.targetMatches,
                    sourceMatches = _blackListWordsCanAppearsInSource
                        ? sourceView.GetMatches(RegexUtils.Text.GetWholeWordRegex(a.w, true, true))
                        : new List<Match>()
                })
                .Where(a => a.targetMatches.Count != a.sourceMatches.Count)
                .Select(a => a.targetMatches);

            // Each regex match's index and length are mapped back to a range in the target view.
            var errors = foundWordsMatches
                .SelectMany(ftm => ftm, (ftm, i) => targetView.GetRange(i.Index, i.Value.Length))
                .ToList();

            // All offending words of the unit share one error rather than one error per word.
            if (errors.Any())
            {
                yield return CheckErrorFactory.CreateCommon(ErrorKind.Formal.Blacklist.ForbiddenWordFound, unit, null, errors.ToList<SegmentRange>());
            }
        }
    }
}
