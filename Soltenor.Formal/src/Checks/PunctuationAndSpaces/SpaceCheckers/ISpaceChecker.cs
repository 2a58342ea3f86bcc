/*
 * Declares a space check over one translation unit that also receives regex matches to treat as
 * exclusions.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;

namespace Soltenor.Formal.Checks.PunctuationAndSpaces.SpaceCheckers
{
    internal interface ISpaceChecker
    {
        IEnumerable<CheckError> Check(ITranslationUnit tu, List<Match> exclusions);
    }
}
