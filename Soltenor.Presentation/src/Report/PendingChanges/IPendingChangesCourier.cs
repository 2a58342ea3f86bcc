/*
 * Holds translation units with pending changes: add one, list them all, or release them all.
 */
using System.Collections.Generic;
using Soltenor.Core.Segments;

namespace Soltenor.Presentation.Report.PendingChanges
{
    public interface IPendingChangesCourier
    {
        List<ITranslationUnit> GetPendingsTu();

        void AddPendingTu(ITranslationUnit tu);

        void ReleaseAllPendings();
    }
}
