/*
 * Describes storage at a path that supplies a data provider and reports location changes and
 * corruption recovery.
 */
using Soltenor.DataStorage.Providers;

namespace Soltenor.DataStorage.Storages
{
    public interface IStorage
    {
        string StoragePath { get; }

        bool IsLocationChanged { get; }

        bool IsRecoveredFromCorruption { get; }

        string CorruptedBackupPath { get; }

        IDataProvider GetProvider();
    }
}
