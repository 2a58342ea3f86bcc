/*
 * Finds unwanted spaces before a thermal degree symbol in the target's tag-free view and reports
 * them all as a single error. Each match is used twice: as a flagged range, and as the source of a
 * replacement, which is the matched text with its spaces removed.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Fixers;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.Measurement
{
    class InvalidSpaceBeforeThermalDegreeSignChecker : IDegreeSignChecker
    {
        private readonly System.Text.RegularExpressions.Regex _regex;

        public InvalidSpaceBeforeThermalDegreeSignChecker()
        {
            _regex = RegexUtils.Characters.InvalidSpaceBeforeThermalSymbol;
        }

        public IEnumerable<CheckError> Check(ITranslationUnit tu)
        {
            var matches = tu.Target.Views.OmitTags.GetRangeMatches(_regex);
            if (matches.Any())
            {
                var ranges = matches.ToList<SegmentRange>();
                // Replacements are paired by index with the ranges, so both lists must keep the
                // match order.
                var newTexts = matches.Select(x => x.Value.RemoveSpaces()).ToList();
                var fixer = new ReplaceTextFixer(tu.Target, ranges, newTexts);

                // The fixer is built either way, but only an editable target gets the fixable
                // error.
                yield return tu.Target.IsEditable ?
                    CheckErrorFactory.CreateFixable(ErrorKind.Formal.Measurement.IncorrectSpaceBetweenDegreeAndThermalScale, tu, null, ranges, fixer) :
                    CheckErrorFactory.CreateCommon(ErrorKind.Formal.Measurement.IncorrectSpaceBetweenDegreeAndThermalScale, tu, null, ranges);
            }
        }
    }
}
