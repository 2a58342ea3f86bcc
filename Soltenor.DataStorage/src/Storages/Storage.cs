/*
 * Result of locating a storage: the provider to use and its path, whether the location changed,
 * and whether the storage was recovered from corruption, together with where the corrupted copy
 * was backed up. All values are set only in the constructor.
 */
using Soltenor.DataStorage.Providers;

namespace Soltenor.DataStorage.Storages
{
    internal class Storage : IStorage
    {
        private readonly IDataProvider _provider;

        public string StoragePath { get; private set; }
        public bool IsLocationChanged { get; private set; }
        public bool IsRecoveredFromCorruption { get; private set; }

        public string CorruptedBackupPath { get; private set; }

        /// <summary>
        /// Shorthand for a storage that was not recovered and has no backup path.
        /// </summary>
        public Storage(IDataProvider provider, string storagePath, bool isLocationChanged) : this(provider, storagePath, isLocationChanged, false, null)
        {
        }

        public Storage(IDataProvider provider, string storagePath, bool isLocationChanged, bool isRecoveredFromCorruption, string corruptedBackupPath)
        {
            _provider = provider;
            StoragePath = storagePath;
            IsLocationChanged = isLocationChanged;
            IsRecoveredFromCorruption = isRecoveredFromCorruption;
            CorruptedBackupPath = corruptedBackupPath;
        }

        public IDataProvider GetProvider()
        {
            return _provider;
        }
    }
}
