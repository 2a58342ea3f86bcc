/*
 * Opens or builds the database behind an IStorage, serialized by a per-instance lock. An existing
 * file is opened and, if IsCorrectDatabase passes, used as is. If it lacks a "Words" table, an
 * EmptyDatabaseException is thrown. Otherwise it is migrated: in place for local paths, after a
 * timestamped backup, or into a copy under appDataPath for network paths. An unreadable file is
 * backed up; local ones are deleted and recreated, while shared ones rethrow. New databases are
 * built at a ".create.tmp" path and only moved to storagePath once complete.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using Soltenor.Core.Exceptions;
using Soltenor.DataStorage.Domain;
using Soltenor.DataStorage.Providers;
using Soltenor.DataStorage.Schemas;
using Soltenor.DataStorage.Storages;
using Soltenor.DataStorage.DbMigrators;
using Soltenor.Utilities.Logs;
using Soltenor.Utilities.System;

namespace Soltenor.DataStorage.Factories
{
    [Export(typeof(IStorageFactory))]
    internal class StorageFactory : IStorageFactory
    {
        /// <summary>
        /// Compared by exact, case-sensitive string equality in GetStorageType.
        /// </summary>
        private const string MsSqlFormsFileExtension = ".svforms";

        private readonly ISystemUtils _systemUtils;
        private readonly IDataProviderFactory _dataProviderFactory;
        private readonly IDatabaseMigrator _wordFormsDatabaseMigrator;
        /// <summary>
        /// Held for the whole of GetStorage, so two calls on this factory never race over the same
        /// temp, backup or target files.
        /// </summary>
        private readonly object _storageLock = new object();

        [ImportingConstructor]
        public StorageFactory(ISystemUtils systemUtils,
            IDataProviderFactory dataProviderFactory,
            IDatabaseMigrator wordFormsDatabaseMigrator)
        {
            _systemUtils = systemUtils;
            _dataProviderFactory = dataProviderFactory;
            _wordFormsDatabaseMigrator = wordFormsDatabaseMigrator;
        }

        public IStorage GetStorage(string storagePath, string appDataPath, IStorageSchema schema)
        {
            // Each branch returns an open provider whose ownership passes to the new Storage.
            lock (_storageLock)
            {
                var storageType = GetStorageType(storagePath);
                string corruptedBackupPath = null;

                var dataProvider = _systemUtils.File.Exists(storagePath)
                    ? ProcessExistingDatabase(storagePath, appDataPath, storageType, schema, out corruptedBackupPath)
                    : CreateNewDatabase(storagePath, appDataPath, storageType, schema);

                // Plain case-sensitive equality, so the third Storage argument is true whenever
                // the provider ended up elsewhere, such as a sibling copy under appDataPath or a
                // path chosen by CreateDatabase.
                bool isUsableStorage = dataProvider.DatabasePath == storagePath;
                // Non-null only when a backup copy was actually written; a recreated database
                // whose backup failed still reports false here.
                bool isInvalidStorage = corruptedBackupPath != null;
                return new Storage(dataProvider, dataProvider.DatabasePath, !isUsableStorage, isInvalidStorage, corruptedBackupPath);
            }
        }

        private IDataProvider ProcessExistingDatabase(string storagePath, string appDataPath, StorageType storageType, IStorageSchema schema, out string corruptedBackupPath)
        {
            corruptedBackupPath = null;
            IDataProvider oldDataProvider = null;
            try
            {
                // Only DatabaseCorruptedException leads to recovery; every other exception from
                // opening propagates unchanged.
                oldDataProvider = _dataProviderFactory.GetProvider(storageType, storagePath);
            }
            catch (DatabaseCorruptedException ex)
            {
                return RecoverFromUnreadableDatabase(storagePath, appDataPath, storageType, schema, "Corrupted", ex, out corruptedBackupPath);
            }
            catch (Exception)
            {
                throw;
            }

            if (oldDataProvider.IsCorrectDatabase())
            {
                return oldDataProvider;
            }

            // Without a "Words" table there is nothing to migrate. The provider is disposed first
            // so the file is not left open after the throw.
            if (!oldDataProvider.HasTable("Words"))
            {
                SafeDispose(oldDataProvider);
                throw new EmptyDatabaseException(storagePath);
            }

            //On a network share the file is not rewritten in place: the migrated data goes to a
            //machine-local sibling path and the shared file is left untouched.
            if (IsNetworkPath(storagePath))
            {
                return MigrateToSibling(oldDataProvider, storagePath, appDataPath, storageType, schema, out corruptedBackupPath);
            }

            return MigrateInPlace(oldDataProvider, storagePath, storageType);
        }

        private IDataProvider MigrateInPlace(IDataProvider oldProvider, string storagePath, StorageType storageType)
        {
            // Gives "<storagePath>.preupgrade-yyyyMMdd-HHmmss-fff.bak"; millisecond resolution
            // keeps repeated upgrades from reusing a name.
            var preUpgradeBackupPath = string.Format("{0}.preupgrade-{1}.bak", storagePath, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff"));
            var tempPath = storagePath + ".upgrade.tmp";
            string migratedPath;

            try
            {
                // Taken before the migrator touches anything. If this copy fails, the catch below
                // disposes the provider and rethrows with the source untouched.
                _systemUtils.File.Copy(storagePath, preUpgradeBackupPath);

                // A temp file left by an interrupted earlier upgrade is removed so the migrator
                // writes to a free path.
                if (_systemUtils.File.Exists(tempPath))
                {
                    _systemUtils.File.Delete(tempPath);
                }

                // The returned path, not tempPath, is what gets swapped in below.
                migratedPath = _wordFormsDatabaseMigrator.Migrate(oldProvider, tempPath);
            }
            catch
            {
                SafeDispose(oldProvider);
                TryDelete(tempPath);
                throw;
            }

            //Release the source file before swapping it: an open connection holds a lock that
            //blocks the replace below.
            SafeDispose(oldProvider);

            try
            {
                // No third-argument backup is requested because preUpgradeBackupPath already holds
                // the pre-migration copy.
                _systemUtils.File.Replace(migratedPath, storagePath, null);
            }
            catch
            {
                // On a failed swap only the migrated file is removed; storagePath and the
                // pre-upgrade backup remain.
                TryDelete(migratedPath);
                throw;
            }

            CrashFileLogger.LogInfo("[StorageFactory] Upgraded word-forms DB in place: '" + storagePath + "'. Backup: '" + preUpgradeBackupPath + "'.");

            // The old provider is already disposed, so a fresh one is opened on the replaced file.
            return _dataProviderFactory.GetProvider(storageType, storagePath);
        }

        private IDataProvider MigrateToSibling(IDataProvider oldProvider, string storagePath, string appDataPath, StorageType storageType, IStorageSchema schema, out string corruptedBackupPath)
        {
            corruptedBackupPath = null;
            try
            {
                var newPath = CreateNewPath(storagePath, appDataPath);
                // Any failure from here on, including Dispose or opening the migrated file, lands
                // in the catch. The catch hands the source to recovery, which re-checks
                // IsNetworkPath.
                var migratedPath = _wordFormsDatabaseMigrator.Migrate(oldProvider, newPath);
                oldProvider.Dispose();
                return _dataProviderFactory.GetProvider(storageType, migratedPath);
            }
            catch (Exception ex)
            {
                SafeDispose(oldProvider);
                return RecoverFromUnreadableDatabase(storagePath, appDataPath, storageType, schema, "Migration failed", ex, out corruptedBackupPath);
            }
        }

        /// <summary>
        /// Swallows and logs its own failures, so cleanup inside catch blocks never replaces the
        /// exception being rethrown.
        /// </summary>
        private void TryDelete(string path)
        {
            try
            {
                if (_systemUtils.File.Exists(path))
                {
                    _systemUtils.File.Delete(path);
                }
            }
            catch (Exception ex)
            {
                CrashFileLogger.Log(ex, "StorageFactory.TryDelete '" + path + "'");
            }
        }

        private IDataProvider RecoverFromUnreadableDatabase(string storagePath, string appDataPath, StorageType storageType, IStorageSchema schema, string reason, Exception sourceException, out string corruptedBackupPath)
        {
            // Taken before any deletion. A null result, meaning no file or a failed copy, does not
            // stop the local delete below.
            corruptedBackupPath = BackupCorruptedDatabase(storagePath, reason, sourceException);

            if (IsNetworkPath(storagePath))
            {
                //A shared file is never deleted; the failure propagates to the caller even when the
                //backup succeeded.
                CrashFileLogger.LogInfo("[StorageFactory] Network DB '" + storagePath + "' unreadable (" + reason + ") — not deleting a shared file. Backup: '" + corruptedBackupPath + "'.");
                throw sourceException;
            }

            // Local only: the unreadable file is removed and an empty database built at the same
            // path.
            _systemUtils.File.Delete(storagePath);
            return CreateNewDatabase(storagePath, appDataPath, storageType, schema);
        }

        private static bool IsNetworkPath(string storagePath)
        {
            try
            {
                // "C:\data\forms.sdf" gives root "C:\" and a fixed drive, so false; a mapped drive
                // letter on a share reports Network.
                return new DriveInfo(Path.GetPathRoot(storagePath)).DriveType == DriveType.Network;
            }
            catch
            {
                //Unknown (UNC path, missing drive spec) — fail safe and treat it as a network share.
                return true;
            }
        }

        /// <summary>
        /// Never throws. Returns the backup path, or null when the file is missing or the copy
        /// fails, logging either way.
        /// </summary>
        private string BackupCorruptedDatabase(string storagePath, string reason, Exception sourceException)
        {
            try
            {
                if (!_systemUtils.File.Exists(storagePath))
                {
                    return null;
                }

                var backupPath = string.Format("{0}.corrupt-{1}.bak", storagePath, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff"));
                _systemUtils.File.Copy(storagePath, backupPath);
                // The null-conditional calls keep a null sourceException from breaking the log
                // line.
                CrashFileLogger.LogInfo("[StorageFactory] DB '" + storagePath + "' unreadable (" + reason + "). Backed up to '" + backupPath + "'. Original error: " + sourceException?.GetType().Name + ": " + sourceException?.Message);
                return backupPath;
            }
            catch (Exception backupException)
            {
                CrashFileLogger.Log(backupException, "StorageFactory.BackupCorruptedDatabase (" + reason + ") for '" + storagePath + "'");
                return null;
            }
        }

        /// <summary>
        /// Tolerates null and logs any Dispose exception, so it is usable inside catch blocks
        /// without masking the original error.
        /// </summary>
        private static void SafeDispose(IDataProvider provider)
        {
            if (provider == null)
            {
                return;
            }

            try
            {
                provider.Dispose();
            }
            catch (Exception ex)
            {
                CrashFileLogger.Log(ex, "StorageFactory.SafeDispose");
            }
        }

        private IDataProvider CreateNewDatabase(string storagePath, string appDataPath, StorageType storageType, IStorageSchema schema)
        {
            //The database is built at a temporary path and promoted to the real path only once it is
            //complete, so a failed build is retried rather than a partial file trusted.
            var createPath = storagePath + ".create.tmp";

            // Clears a temp file left by a build that failed before its own cleanup ran.
            TryDelete(createPath);

            // Opened outside the try, so if this throws there is no provider to dispose yet.
            var creationProvider = _dataProviderFactory.GetProvider(storageType, createPath);

            string sessionPath;
            try
            {
                creationProvider.CreateDatabase(schema, GetReservePath(storagePath, appDataPath));
                // Read after CreateDatabase because the provider may report a different path than
                // createPath.
                sessionPath = creationProvider.DatabasePath;
            }
            catch
            {
                SafeDispose(creationProvider);
                TryDelete(createPath);
                throw;
            }

            // Disposed before the move for the same reason the source is released in
            // MigrateInPlace: an open connection keeps the file locked.
            SafeDispose(creationProvider);

            //The provider placed the database elsewhere: use it from there and drop the temp file.
            if (!string.Equals(sessionPath, createPath, StringComparison.OrdinalIgnoreCase))
            {
                TryDelete(createPath);
                return _dataProviderFactory.GetProvider(storageType, sessionPath);
            }

            // Frees the target so the move lands on an empty path.
            if (_systemUtils.File.Exists(storagePath))
            {
                _systemUtils.File.Delete(storagePath);
            }

            _systemUtils.File.Move(createPath, storagePath);
            return _dataProviderFactory.GetProvider(storageType, storagePath);
        }

        /// <summary>
        /// For appDataPath "D:\app" and storagePath "\\srv\share\forms.sdf" this yields
        /// "D:\app\forms.sdf".
        /// </summary>
        private string GetReservePath(string storagePath, string appDataPath)
        {
            var fileName = _systemUtils.Path.GetFileName(storagePath);
            return _systemUtils.Path.Combine(appDataPath, fileName);
        }

        /// <summary>
        /// ".svforms" maps to MsSql; any other extension, or none, maps to SqlCe.
        /// </summary>
        private StorageType GetStorageType(string storagePath)
        {
            if (_systemUtils.Path.GetExtension(storagePath) == MsSqlFormsFileExtension)
            {
                return StorageType.MsSql;
            }
            return StorageType.SqlCe;
        }

        /// <summary>
        /// With appDataPath "D:\app" and oldPath "\\srv\s\forms.sdf": returns "D:\app\forms.sdf" if
        /// that file is absent, otherwise "D:\app\forms_1.sdf".
        /// </summary>
        private string CreateNewPath(string oldPath, string appDataPath)
        {
            if (!_systemUtils.File.Exists(_systemUtils.Path.Combine(appDataPath, _systemUtils.Path.GetFileName(oldPath))))
            {
                return _systemUtils.Path.Combine(appDataPath, _systemUtils.Path.GetFileName(oldPath));
            }
            var ext = _systemUtils.Path.GetExtension(oldPath);
            var newName = string.Format("{0}_1{1}", _systemUtils.Path.GetFileNameWithoutExtension(oldPath), ext);
            return _systemUtils.Path.Combine(appDataPath, newName);
        }
    }
}
