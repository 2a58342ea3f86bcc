/*
 * Base for the space checkers. A subclass supplies the regex of bad spacing, the replacement texts
 * and, if needed, a different text view. Check finds the matches in that view and turns them into
 * segment ranges. It drops every match that lies inside an excluded range, then asks the custom
 * ignores service about each remaining match. It reports all surviving matches together as a
 * single error with one replace fixer. No error is produced when nothing survives.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Fixers;
using Soltenor.Core.Segments.Views;
using Soltenor.Utilities.Extensions;

namespace Soltenor.Formal.Checks.PunctuationAndSpaces.SpaceCheckers
{
    public abstract class BaseSpaceChecker : ISpaceChecker
    {
        protected abstract Regex CheckRegex { get; }
        private readonly ICustomIgnoresService _customIgnoresService;

        protected CheckErrorKind Kind { get; private set; }

        protected BaseSpaceChecker(CheckErrorKind kind, ICustomIgnoresService customIgnoresService)
        {
            Kind = kind;
            _customIgnoresService = customIgnoresService;
        }

        public IEnumerable<CheckError> Check(ITranslationUnit tu, List<Match> exclusions)
        {
            // Always use the target for error reporting, fixing, and checking
            var view = GetCheckingView(tu.Target);

            var matches = CheckRegex.Matches(view.Text).OfType<Match>();
            var markAsNoError = false;
            string? matchedRuleName = null;
            // A match fully inside an abbreviation or address match is skipped. The exclusions
            // are matches in the target's OmitTags text; as segment ranges they compare with the
            // matches of whichever view this checker reads.
            var excludedRanges = exclusions.Select(e => tu.Target.Views.OmitTags.GetRange(e.Index, e.Length)).ToList();
            // The Where lambda sets the two flags as a side effect, so ToList must run before they
            // are read below. The flag is set for any match that a rule asks to mark as no error,
            // even if that match is also ignored and dropped.
            var filteredMatches = matches
                .Select(x => new SegmentRangeMatch(view.GetRange(x.Index, x.Length), x.Value))
                .Where(x => !excludedRanges.Any(x.IncludedIn))
                .Where(x =>
                {
                    var ignoreResult = _customIgnoresService.ShouldBeIgnored(tu, Kind, null, x);
                    if (ignoreResult.ShouldMarkAsNoError)
                    {
                        markAsNoError = true;
                        // Keeps the first rule name reported; later matches do not overwrite it.
                        matchedRuleName ??= ignoreResult.MatchedRuleName;
                    }

                    return !ignoreResult.IsIgnored;
                })
                .ToList();

            if (filteredMatches.Any())
            {
                // Ranges and replacements share their index order. For example, SpaceAfterChecker
                // turns the matches ":" and ";" into ": " and "; ", and each one replaces its own
                // range.
                var ranges = filteredMatches.ToList<SegmentRange>();
                var replacements = filteredMatches.Select(x => x.Value).ToList();
                var replacement = GetReplacement(replacements);
                var fixer = new ReplaceTextFixer(tu.Target, ranges, replacement);
                // A fixer is attached only when the target can be edited; otherwise the same
                // ranges are reported without a fix.
                var error = tu.Target.IsEditable
                    ? CheckErrorFactory.CreateFixable(Kind, tu, null, ranges, fixer)
                    : CheckErrorFactory.CreateCommon(Kind, tu, null, ranges);
                if (markAsNoError)
                {
                    error.SetAutoIgnored(matchedRuleName);
                }

                yield return error;
            }
        }

        /// <summary>
        /// Must return exactly one replacement for each matched value, in the same order, because
        /// the fixer pairs them with the ranges by position.
        /// </summary>
        protected abstract List<string> GetReplacement(List<string> values);

        /// <summary>
        /// Default view is the tag-free text; a subclass can override it to read another view.
        /// </summary>
        protected virtual ISegmentView GetCheckingView(ISegment segment)
        {
            return segment.Views.OmitTags;
        }
    }
}
