/*
 * Flags wrong use of the degree sign in a unit's target. A regex built from the given exclusions
 * is matched over the tag-free target view, and if anything matches, all the matched ranges go
 * into one error that offers no fixer.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.Measurement
{
    class IncorrectUsingDegreeSignChecker : IDegreeSignChecker
    {
        private readonly System.Text.RegularExpressions.Regex _regex;

        public IncorrectUsingDegreeSignChecker(string exclusions)
        {
            _regex = RegexUtils.Characters.GetIncorrectUsingDegreeSignRegex(exclusions);
        }

        public IEnumerable<CheckError> Check(ITranslationUnit tu)
        {
            var ranges = tu.Target.Views.OmitTags.GetRanges(_regex);
            if (ranges.Any())
            {
                yield return CheckErrorFactory.CreateCommon(ErrorKind.Formal.Measurement.IncorrectUsingDegreeSign, tu, null, ranges);
            }
        }
    }
}
