/*
 * Declares a check that turns one translation unit into zero or more degree-sign check errors.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;

namespace Soltenor.Formal.Checks.Measurement
{
    public interface IDegreeSignChecker
    {
        IEnumerable<CheckError> Check(ITranslationUnit tu);
    }
}
