/*
 * Holds translation units with pending edits in one in-memory list that callers add to and read
 * back. The list follows the event bus: a files-clear message empties it, and a file-removed
 * message drops the units whose FullFileName equals that file's FullName. AddPendingTu does not
 * check for duplicates.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Core.Messages.Files;
using Soltenor.Core.Messaging;
using Soltenor.Core.Segments;

namespace Soltenor.Presentation.Report.PendingChanges
{
    [Export(typeof(IPendingChangesCourier))]
    internal class PendingChangesCourier : IPendingChangesCourier
    {
        private List<ITranslationUnit> _pendings = new List<ITranslationUnit>();

        [ImportingConstructor]
        public PendingChangesCourier(IEventBus eventBus)
        {
            eventBus.Subscribe<FilesClearMessage>(this, x => ReleaseAllPendings());
            eventBus.Subscribe<FileRemovedMessage>(this, x => ReleaseChangesForFile(x.File));
        }
        public List<ITranslationUnit> GetPendingsTu()
        {
            // Sorts into a new list, newest target modification first, so changes callers make to
            // the result do not touch the stored list.
            return _pendings.OrderByDescending(x => x.Target.ModifiedDate).ToList();
        }
        
        public void AddPendingTu(ITranslationUnit tu)
        {
            _pendings.Add(tu);
        }

        public void ReleaseAllPendings()
        {
            _pendings.Clear();
        }
        
        private void ReleaseChangesForFile(IBlFile file)
        {
            _pendings.RemoveAll(x => x.FullFileName == file.FullName);
        }
    }
}
