/*
 * Finds angular-degree-sign matches in the tag-free target. All of them are reported in one error,
 * and its fix replaces each match with its own text minus any leading whitespace.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Fixers;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.Measurement;

internal class AngularDegreeChecker : IDegreeSignChecker
{
    private readonly Regex _regex;

    public AngularDegreeChecker()
    {
        _regex = RegexUtils.Characters.AngularDegreeSign;
    }

    public IEnumerable<CheckError> Check(ITranslationUnit tu)
    {
        var matches = tu.Target.Views.OmitTags.GetRangeMatches(_regex);
        if (matches.Any())
        {
            var range = matches.ToList<SegmentRange>();
            // The replacements follow the order of the matches. A match such as " °" becomes "°",
            // which removes only the whitespace in front of the sign.
            var fixer = new ReplaceTextFixer(tu.Target, range, matches.Select(x => x.Value.TrimStart()).ToList());
                    yield return tu.Target.IsEditable
                        ? CheckErrorFactory.CreateFixable(ErrorKind.Formal.Measurement.AngularDegreeSign, tu, null, range, fixer)
                        : CheckErrorFactory.CreateCommon(ErrorKind.Formal.Measurement.AngularDegreeSign, tu, null, range);
        }
    }
}
