/*
 * Finds characters in the target that belong to the known number-sign set but differ from the
 * target culture's valid sign. All such occurrences become one error. When the segment is
 * editable, a fixer replaces each occurrence with the valid sign. The regex is built once in the
 * constructor from the remaining signs, so each call only matches and applies the ignore rules.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Fixers;
using Soltenor.Formal.Common;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.Numbers
{
    internal class PossibleIncorrectNumberSignChecker : INumberSignChecker
    {
        private readonly string _validNumberSign;
        private readonly Regex _regex;
        private readonly ICustomIgnoresService _ignores;

        public PossibleIncorrectNumberSignChecker(string validNumberSign, ICustomIgnoresService ignores)
        {
            _validNumberSign = validNumberSign;
            _ignores = ignores;
            // Removing the valid sign from the candidate set means a correct sign is never
            // matched. If the valid sign is not in the set, every known sign is a candidate.
            _regex = RegexUtils.Numbers.GetPossibleNumberSignsRegex(Characters.NumberSigns.Except(new[] { validNumberSign }));
        }

        public IEnumerable<CheckError> Check(ITranslationUnit tu)
        {
            // Matching runs on the tag-free view, so a sign is still found when markup sits around
            // it.
            var possibleErrors = tu.Target.Views.OmitTags.GetRangeMatches(_regex);

            if (possibleErrors.Any())
            {
                var ranges = possibleErrors.ToList<SegmentRange>();
                // Only the first target range is passed to the ignore rules, and there is no
                // source range.
                var ignoreResult = _ignores.ShouldBeIgnored(tu, ErrorKind.Formal.Numbers.PossibleIncorrectNumberSign, null, ranges.FirstOrDefault());

                if (ignoreResult.IsIgnored)
                {
                    yield break;
                }

                // Every matched range is replaced with the same valid sign string.
                var fixer = new ReplaceTextFixer(tu.Target, ranges, _validNumberSign);
                var error = tu.Target.IsEditable
                    ? CheckErrorFactory.CreateFixable(ErrorKind.Formal.Numbers.PossibleIncorrectNumberSign, tu, null, ranges, fixer)
                    : CheckErrorFactory.CreateCommon(ErrorKind.Formal.Numbers.PossibleIncorrectNumberSign, tu, null, ranges);

                if (ignoreResult.ShouldMarkAsNoError)
                {
                    error.SetAutoIgnored(ignoreResult.MatchedRuleName);
                }

                yield return error;
            }
        }
    }
}
