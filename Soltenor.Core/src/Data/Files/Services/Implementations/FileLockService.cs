/*
 * Keeps a stream open on each locked path, opened for reading and shared only for reading, so
 * other processes can read the file but cannot open it for writing until Unlock disposes the
 * stream. Streams are held in a concurrent dictionary keyed by the exact path string, and Unlock
 * of a path that was never locked does nothing.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.IO;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Resources;
using Soltenor.Utilities.Logs;
using Soltenor.Utilities.System;
using File = Pri.LongPath.File;

namespace Soltenor.Core.Data.Files.Services.Implementations
{
    [Export(typeof(IFileLockService))]
    internal class FileLockService : IFileLockService
    {
        private readonly ISystemUtils _systemUtils;

        private readonly ConcurrentDictionary<string, Stream> _lockedFiles = new ConcurrentDictionary<string, Stream>();

        [ImportingConstructor]
        public FileLockService(ISystemUtils systemUtils)
        {
            _systemUtils = systemUtils;
        }

        public void Lock(string path)
        {
            // A path that is already locked keeps its stream; no second stream is opened.
            _lockedFiles.GetOrAdd(path, LockFile);
        }

        public void Unlock(string path)
        {
            if (_lockedFiles.TryRemove(path, out var handle))
            {
                handle.Dispose();
            }
        }

        private Stream LockFile(string path)
        {
            // Detect files already held exclusive by another process (e.g. Excel keeps a Write lock on any open workbook).
            try
            {
                // Read-only files skip the probe. The probe opens the file for read-write without
                // sharing and closes it at once; if that throws, the exception is only logged and
                // locking still goes ahead.
                if (!_systemUtils.File.GetAttributes(path).HasFlag(FileAttributes.ReadOnly))
                {
                    using (LockExclusive(path))
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                CrashFileLogger.Log(ex, $"FileLockService.LockFile exclusive check: {path}");
            }

            // If this open throws, the exception leaves Lock and the path is not added to the
            // dictionary.
            return LockWrite(path);
        }

        private static FileStream LockWrite(string path)
        {
            return File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        private static FileStream LockExclusive(string path)
        {
            return File.Open(path, FileMode.Open, FileAccess.ReadWrite);
        }
    }
}
