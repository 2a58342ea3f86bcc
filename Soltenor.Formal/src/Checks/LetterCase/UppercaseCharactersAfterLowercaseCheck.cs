/*
 * Reports target tokens matched by PossibleNaming that also match LowerUpperCaseAdjacent. Tokens
 * listed as exclusions, appearing verbatim among the source's tokens, or ignored by a
 * custom-ignore rule are left out. The remaining ranges form one error, fixable by lowercasing
 * when the target is editable. A rule may also mark the error as auto-ignored.
 */
using System.Collections.Generic;
using System.Linq;

using Soltenor.Core.AppSettings.SpecificSettings.Formals;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Fixers;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.LetterCase
{
    internal class UppercaseCharactersAfterLowercaseCheck : BaseCheck
    {
        private readonly List<string> _exclusions;
        private readonly ICustomIgnoresService _customIgnoresService;

        public UppercaseCharactersAfterLowercaseCheck(
            LetterCaseSettings settings,
            ICustomIgnoresService customIgnoresService)
        {
            _exclusions = settings.Exclusions.Value;
            _customIgnoresService = customIgnoresService;
        }

        protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
        {
            // Source tokens come from the tag-preserving view and target ranges from the
            // tag-omitting view; they are compared by exact string value.
            var sourceNamings = unit.Source.Views.PreserveTags.GetMatchesValues(RegexUtils.Text.PossibleNaming);
            // These are set inside the Where lambda, so they hold their final values only after
            // ToList runs the query.
            var markAsNoError = false;
            string matchedRuleName = null;

            var errors = unit.Target.Views.OmitTags.GetRangeMatches(RegexUtils.Text.PossibleNaming)
                .Where(rm => RegexUtils.Text.LowerUpperCaseAdjacent.IsMatch(rm.Value)
                             && !_exclusions.Contains(rm.Value)
                             && !sourceNamings.Contains(rm.Value))
                .Where(x =>
                {
                    var ignoreResult = _customIgnoresService.ShouldBeIgnored(
                        unit,
                        ErrorKind.Formal.LetterCase.UppercaseCharacterAfterLowercase,
                        null,
                        x);

                    if (ignoreResult.ShouldMarkAsNoError)
                    {
                        markAsNoError = true;
                        // The first rule asking for no-error marking keeps its name; later rule
                        // names are discarded.
                        matchedRuleName = matchedRuleName == null ? ignoreResult.MatchedRuleName : matchedRuleName;
                    }

                    // A range marked as no-error but not ignored stays in the error list.
                    return !ignoreResult.IsIgnored;
                }).ToList();

            if (errors.Any())
            {
                // Each range is replaced by its fully lowercased text, so "fooBar" becomes
                // "foobar".
                var fixer = new ReplaceTextFixer(unit.Target, errors.ToList<SegmentRange>(), errors.Select(x => x.Value.ToLower()).ToList());

                // Non-editable targets get the same error without the fixer.
                var checkError = unit.Target.IsEditable
                    ? CheckErrorFactory.CreateFixable(ErrorKind.Formal.LetterCase.UppercaseCharacterAfterLowercase, unit, null, errors.ToList<SegmentRange>(), fixer)
                    : CheckErrorFactory.CreateCommon(ErrorKind.Formal.LetterCase.UppercaseCharacterAfterLowercase, unit, null, errors.ToList<SegmentRange>());

                if (markAsNoError)
                {
                    checkError.SetAutoIgnored(matchedRuleName);
                }

                yield return checkError;
            }
        }
    }
}
