/*
 * Outcome of setting a storage: flags for success, moves, access, transient and corruption cases,
 * plus the related paths.
 */
namespace Soltenor.DataStorage.Domain
{
    public class SetStorageResult
    {
        public bool IsStorageSet { get; set; }
        public bool IsLocationChanged { get; set; } 
        public bool ShareAccessDenied { get; set; }
        public bool IsTransientFailure { get; set; }
        public string StoragePath { get; set; }
        public bool IsRecoveredFromCorruption { get; set; }
        public string CorruptedBackupPath { get; set; }        
    }
}
