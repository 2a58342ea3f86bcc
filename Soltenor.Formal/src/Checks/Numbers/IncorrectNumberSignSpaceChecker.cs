/*
 * Flags number signs in the target whose following space does not match the target culture's rule,
 * and offers a fix that adds or removes that space. The regex is built with the negated space
 * flag, so it matches only the wrongly spaced form. Every match in the tag-free target view is
 * gathered into a single error. That error is fixable only when the target segment is editable.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Fixers;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.Numbers
{
    internal class IncorrectNumberSignSpaceChecker : INumberSignChecker
    {
        private readonly bool _isRequiredSpace;
        private readonly Regex _regex;
        private readonly ICustomIgnoresService _ignores;

        public IncorrectNumberSignSpaceChecker(string validNumberSign, bool isRequiredSpace, ICustomIgnoresService ignores)
        {
            _isRequiredSpace = isRequiredSpace;
            _ignores = ignores;
            // The flag is inverted on purpose. When a space is required, the regex looks for the
            // sign without one, and the reverse.
            _regex = RegexUtils.Numbers.GetNumberSignRegex(validNumberSign, !isRequiredSpace);
        }

        public IEnumerable<CheckError> Check(ITranslationUnit tu)
        {
            var possibleErrors = tu.Target.Views.OmitTags.GetRangeMatches(_regex);

            if (possibleErrors.Any())
            {
                var ranges = possibleErrors.ToList<SegmentRange>();
                // There is no source-side range, so null is passed for the source.
                var ignoreResult = _ignores.ShouldBeIgnored(tu, ErrorKind.Formal.Numbers.IncorrectNumberSignSpaces, null, ranges.FirstOrDefault());

                if (ignoreResult.IsIgnored)
                {
                    yield break;
                }

                // Replacements are built from the same matches in the same order as the ranges.
                // With a space required, "№" becomes "№ "; otherwise "№ " is trimmed to "№".
                var content = possibleErrors.Select(x => _isRequiredSpace ? x.Value + " " : x.Value.TrimEnd()).ToList();
                var fixer = new ReplaceTextFixer(tu.Target, ranges, content);
                // A read-only target still gets the error, but without a fixer attached.
                var error = tu.Target.IsEditable
                    ? CheckErrorFactory.CreateFixable(ErrorKind.Formal.Numbers.IncorrectNumberSignSpaces, tu, null, ranges, fixer)
                    : CheckErrorFactory.CreateCommon(ErrorKind.Formal.Numbers.IncorrectNumberSignSpaces, tu, null, ranges);

                if (ignoreResult.ShouldMarkAsNoError)
                {
                    error.SetAutoIgnored(ignoreResult.MatchedRuleName);
                }

                yield return error;
            }
        }
    }
}
