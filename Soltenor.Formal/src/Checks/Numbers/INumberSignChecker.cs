/*
 * Declares a check that returns the number-sign errors found in one translation unit.
 */
using System.Collections.Generic;

using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;

namespace Soltenor.Formal.Checks.Numbers
{
    public interface INumberSignChecker
    {
        IEnumerable<CheckError> Check(ITranslationUnit tu);
    }
}
