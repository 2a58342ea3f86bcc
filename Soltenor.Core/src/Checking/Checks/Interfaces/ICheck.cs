/*
 * Contract for one check: scan a batch of units under task criteria, or recheck a single unit.
 */
using System.Collections.Generic;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;
using Soltenor.Core.Tasks;

namespace Soltenor.Core.Checking.Checks.Interfaces
{
  public interface ICheck
  {
    IEnumerable<CheckError> CheckUnits(List<ITranslationUnit> units, TaskCriteria criteria);
    IEnumerable<CheckError> RecheckUnit(ITranslationUnit unit);
  }
}
