/*
 * Reports leading and trailing whitespace in the target as two separate checks, each compared with
 * the source only when the as-in-source option is on. With the option off, the source ranges stay
 * null, so any leading or trailing run in the target is an error. With it on, an error is raised
 * when only one side has a run or when the two runs differ in length. The fix removes the target's
 * run whenever it has one. Otherwise it tries to copy the source's run into the target's first or
 * last text element.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Fixers;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.PunctuationAndSpaces
{
    internal class UnintentionalSpacesCheck : BaseCheck
    {
        private readonly bool _unintentionalSpacesAsInSource;
        private readonly ICustomIgnoresService _customIgnoresService;

        public UnintentionalSpacesCheck(bool unintentionalSpacesAsInSource, ICustomIgnoresService customIgnoresService)
        {
            _unintentionalSpacesAsInSource = unintentionalSpacesAsInSource;
            _customIgnoresService = customIgnoresService;
        }

        protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
        {
            // SingleOrDefault throws if the regex produces more than one range, so at most one
            // leading run and one trailing run are expected per view.
            var targetStartRange = unit.Target.Views.OmitTags.GetRanges(RegexUtils.Text.StartTextSpaces).SingleOrDefault();
            var targetEndRange = unit.Target.Views.OmitTags.GetRanges(RegexUtils.Text.EndTextSpaces).SingleOrDefault();
            // With the option off these stay null, so only the third clause of each condition
            // below can hold.
            var sourceStartRange = _unintentionalSpacesAsInSource ? unit.Source.Views.OmitTags.GetRanges(RegexUtils.Text.StartTextSpaces).SingleOrDefault() : null;
            var sourceEndRange = _unintentionalSpacesAsInSource ? unit.Source.Views.OmitTags.GetRanges(RegexUtils.Text.EndTextSpaces).SingleOrDefault() : null;

            // Example: source "  Hi" has a run of length 2 and target " Hi" has a run of length 1,
            // so the first clause holds. When neither side has a run, no error is raised. Only the
            // first element range of each run is compared.
            var isStartErrConditionMet = (sourceStartRange != null && targetStartRange != null && sourceStartRange.Ranges[0].Length != targetStartRange.Ranges[0].Length) ||
                (sourceStartRange != null && targetStartRange == null) ||
                (sourceStartRange == null && targetStartRange != null);

            var isEndErrConditionMet = (sourceEndRange != null && targetEndRange != null && sourceEndRange.Ranges[0].Length != targetEndRange.Ranges[0].Length) ||
                (sourceEndRange != null && targetEndRange == null) ||
                (sourceEndRange == null && targetEndRange != null);

            var startErrors = isStartErrConditionMet
                ? GetError(unit, sourceStartRange, targetStartRange, ErrorKind.Formal.Punctuations.LeadingSpaces)
                : [];

            var endErrors = isEndErrConditionMet
                ? GetError(unit, sourceEndRange, targetEndRange, ErrorKind.Formal.Punctuations.TrailingSpaces)
                : [];

            // Each side gives at most one error, so the result holds zero, one or two errors.
            return startErrors.Union(endErrors);
        }

        /// <summary>
        /// The custom ignores check runs first; an ignored result produces nothing, not even an
        /// auto-ignored error.
        /// </summary>
        private IEnumerable<CheckError> GetError(ITranslationUnit tu, SegmentRange sourceRange, SegmentRange targetRange, CheckErrorKind kind)
        {
            var ignoreResult = _customIgnoresService.ShouldBeIgnored(tu, kind, sourceRange, targetRange);
            if (ignoreResult.IsIgnored) yield break;

            var isStartSpacingError = Equals(kind, ErrorKind.Formal.Punctuations.LeadingSpaces);
            // The target run is removed even when the source has a run of a different length. Text
            // is added only when the source has a run and the target has none.
            IFixer? fixer = sourceRange == null || targetRange != null
                ? new RemoveTextFixer(tu.Target, targetRange)
                : CreateAddFixer(tu, sourceRange, isStartSpacingError);
            var sourceRangeList = sourceRange == null ? null : new List<SegmentRange> { sourceRange };
            var targetRangeList = targetRange == null ? null : new List<SegmentRange> { targetRange };
            // When CreateAddFixer returns null, the error is reported without a fix.
            var error = tu.Target.IsEditable && fixer is not null
                ? CheckErrorFactory.CreateFixable(kind, tu, sourceRangeList, targetRangeList, fixer)
                : CheckErrorFactory.CreateCommon(kind, tu, sourceRangeList, targetRangeList);
            if (ignoreResult.ShouldMarkAsNoError)
            {
                error.SetAutoIgnored(ignoreResult.MatchedRuleName);
            }

            yield return error;
        }

        /// <summary>
        /// Builds a fixer that inserts the source's whitespace run into the target. It returns null
        /// when the target has no text element or the source range does not fit inside its
        /// element's text.
        /// </summary>
        private IFixer? CreateAddFixer(ITranslationUnit tu, SegmentRange sourceRange, bool isStartSpacingError)
        {
            var allTextElements = tu.Target.GetAllElements().OfType<TextSegmentElement>();
            var targetElement = isStartSpacingError
                ? allTextElements.FirstOrDefault()
                : allTextElements.LastOrDefault();
            if (targetElement == null)
            {
                return null;
            }

            // Only the first element range of the source run is copied, even if the run spans more
            // elements.
            var sourceElementRange = sourceRange.Ranges[0];
            var sourceElement = sourceElementRange.Element;
            if (sourceElementRange.Start < 0 || sourceElementRange.Length <= 0 ||
                sourceElementRange.Start + sourceElementRange.Length > sourceElement.Text.Length)
            {
                return null;
            }

            var text = sourceElement.Text.Substring(sourceElementRange.Start, sourceElementRange.Length);
            // Example: for a trailing error where the last text element is "Hello", the index is
            // 5, so the text is appended after "o".
            var index = isStartSpacingError ? 0 : targetElement.Text.Length;
            var range = new List<SegmentRange>
            {
                new(new ElementRange(targetElement, index)),
            };
            return new AddTextFixer(tu.Target, range, text);
        }
    }
}
