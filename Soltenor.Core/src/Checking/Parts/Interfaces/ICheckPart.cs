using System.Collections.Generic;
using Soltenor.Core.Domain.Enums;
using Soltenor.Core.Segments;
using Soltenor.Core.Tasks;

namespace Soltenor.Core.Checking.Parts.Interfaces
{
    /// <summary>
    /// One area of checks (common, consistency, terminology, ...): runs its active checks over the
    /// units and keeps the errors found in the error storage.
    /// </summary>
    public interface ICheckPart
    {
        CheckPartType PartType { get; }
        bool IsActive { get; }
        void Check(List<ITranslationUnit> units, TaskCriteria criteria);
    }
}
