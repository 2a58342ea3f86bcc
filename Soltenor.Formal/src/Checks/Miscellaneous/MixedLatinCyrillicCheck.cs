/*
 * Flags a unit whose target, read through the tag-preserving view, contains Cyrillic characters
 * inside Latin text, and reports every matched range together in one common error.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Resources;
using Soltenor.Core.Segments;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.Miscellaneous;

internal class MixedLatinCyrillicCheck : BaseCheck
{
    protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
    {
        var ranges = unit.Target.Views.PreserveTags.GetRanges(RegexUtils.Text.CyrillicInLatinText);
        if (ranges.Any())
        {
            // Source ranges are null because only the target is examined, so at most one error is
            // yielded per unit.
            yield return CheckErrorFactory.CreateCommon(ErrorKind.Formal.Miscellaneous.MixedLatinAndCyrillicCharacters, unit, null, ranges);
        }
    }
}
