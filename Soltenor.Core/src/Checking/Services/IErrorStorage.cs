using System.Collections.Generic;
using System.Collections.ObjectModel;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;

namespace Soltenor.Core.Checking.Services
{
    /// <summary>
    /// The errors of the last check run, one collection per error type, guarded by SyncLock.
    /// </summary>
    public interface IErrorStorage
    {
        object SyncLock { get; }
        ObservableCollection<T> Get<T>() where T : CheckError;
        /// <summary>
        /// Starts a new run for T: its errors become a new collection holding these.
        /// </summary>
        void Reset<T>(List<T> errors) where T : CheckError;
        /// <summary>
        /// Replaces the stored errors of type T that belong to the unit by the given ones.
        /// </summary>
        void Update<T>(ITranslationUnit tu, List<T> errors) where T : CheckError;
        void Replace<T>(List<T> remove, List<T> add) where T : CheckError;
        /// <summary>
        /// All stored errors of units that are not protected.
        /// </summary>
        IEnumerable<CheckError> GetForTQA();
    }
}
