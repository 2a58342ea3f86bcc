/*
 * Implements ICheck as a no-op: both the bulk check and the single-unit recheck return an empty
 * sequence without touching the units, the criteria, cancellation or progress.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;
using Soltenor.Core.Tasks;

namespace Soltenor.Core.Checking.Checks.Implementations
{
    public class EmptyCheck : ICheck
    {
        public IEnumerable<CheckError> CheckUnits(List<ITranslationUnit> units, TaskCriteria criteria)
        {
            return Enumerable.Empty<CheckError>();
        }

        public IEnumerable<CheckError> RecheckUnit(ITranslationUnit unit)
        {
            return Enumerable.Empty<CheckError>();
        }
    }
}
