/*
 * Copies a file into a Soltenor_backups folder next to it, but only while backups are enabled in
 * the core settings. Each backup creates that folder if needed, deletes the oldest backup of the
 * file once the configured count is reached, and then copies the file under a timestamped .bak
 * name. Example: with a limit of 3 and three existing backups, one is deleted and one is added,
 * which leaves three.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using Soltenor.Core.CoreConfigSettings.Interfaces;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Utilities.System;

namespace Soltenor.Core.Data.Files.Services.Implementations
{
    [Export(typeof(IFileBackupService))]
    internal class FileBackupService : IFileBackupService
    {
        private const string BackupFolderName = "Soltenor_backups";

        private readonly ISystemUtils _systemUtils;
        private readonly ICoreConfigSettings _coreConfigSettings;

        [ImportingConstructor]
        public FileBackupService(ISystemUtils systemUtils, ICoreConfigSettings coreConfigSettings)
        {
            _systemUtils = systemUtils;
            _coreConfigSettings = coreConfigSettings;
        }

        public void Backup(string path)
        {
            if (_coreConfigSettings.IsBackupEnabled)
            {
                BackupFile(path);
            }
        }

        private void BackupFile(string path)
        {
            var backupDirectory = GetBackupDirectory(path);

            var fileName = _systemUtils.Path.GetFileNameWithoutExtension(path);
            var extension = _systemUtils.Path.GetExtension(path);

            RemoveTheOldestBackup(backupDirectory, fileName, extension);

            // The name carries milliseconds, so two backups of the same file get different names.
            _systemUtils.File.Copy(path, _systemUtils.Path.Combine(backupDirectory, GetBackupFileName(fileName, extension)));
        }

        private string GetBackupDirectory(string path)
        {
            // The backup folder sits in the same directory as the file being backed up.
            var backupDirectory = _systemUtils.Path.Combine(_systemUtils.Path.GetDirectory(path), BackupFolderName);
            if (!_systemUtils.Directory.Exists(backupDirectory))
            {
                _systemUtils.Directory.Create(backupDirectory);
            }

            return backupDirectory;
        }

        private void RemoveTheOldestBackup(string backupDirectory, string fileName, string extension)
        {
            // The pattern is the full file name followed by anything, which matches the names that
            // GetBackupFileName builds for this file.
            var backups = _systemUtils.Directory.GetFiles(
                backupDirectory,
                $"{fileName}{extension}*",
                SearchOption.TopDirectoryOnly);

            // At most one backup is deleted per call, and the >= check keeps the count at the
            // limit once the new copy is added.
            if (backups.Length >= _coreConfigSettings.BackupCopiesCount)
            {
                var oldestBackup = backups
                    .OrderBy(x => _systemUtils.File.GetCreationTime(x))
                    .FirstOrDefault();

                _systemUtils.File.Delete(oldestBackup);
            }
        }

        private static string GetBackupFileName(string fileName, string extension)
        {
            // Local time, down to the millisecond.
            var dateTimeNow = $"{DateTime.Now:yyyy-MM-dd HH-mm-ss-fff}";
            // Example: for report.xlsx the backup is named "report.xlsx_2024-05-01 13-45-10-123.bak".
            return $"{fileName}{extension}_{dateTimeNow}.bak";
        }
    }
}
