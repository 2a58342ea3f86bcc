/*
 * Contracts for a checker that turns one translation unit view into check errors, and for a
 * factory that picks the checkers for given criteria.
 */
using System.Collections.Generic;

using Soltenor.Core.Checking.Errors;
using Soltenor.Terminology.Domain.Criterias;
using Soltenor.Terminology.Domain.TranslationUnits;

namespace Soltenor.Terminology.Checks.Checkers.Interfaces
{
    public interface ITerminologyChecker
    {
        IEnumerable<CheckError> Check(TranslationUnitView view);
    }

    public interface ITerminologyCheckerFactory
    {
        IEnumerable<ITerminologyChecker> GetCheckers(TerminologyCheckCriteria criteria);
    }
}
