/*
 * Opens and creates SQL Server Compact database files for the storage layer. The constructor
 * builds a main and a check connection string. If the file already exists, it tries a quick open
 * on the check connection. If that fails for any reason other than a lock, it verifies and repairs
 * the file. In both the quick open and the verify step, a lock held by another process is raised
 * as NetworkBusyException. CreateDatabase creates the file at the selected path, or at the default
 * path if that fails. It then runs the schema's creation scripts in one transaction and deletes
 * the file if any step fails.
 */
using System.Data.SqlServerCe;
using System.IO;
using Soltenor.Core.Exceptions;
using Soltenor.DataStorage.Domain;
using Soltenor.DataStorage.Schemas;

namespace Soltenor.DataStorage.Providers
{
    internal class SqlCeProvider : BaseDataProvider
    {
        /// <summary>
        /// Native error code matched on SqlCeException; TryQuickOpen and VerifyAndRepairDatabase
        /// both turn it into NetworkBusyException instead of treating the file as damaged.
        /// </summary>
        private const int DatabaseLockedByAnotherProcessNativeError = 25035;

        private readonly bool _isExclusiveAccess;

        /// <summary>
        /// The base receives true when access is exclusive or not over the network; for example,
        /// isExclusive false with isNetworkAccess true passes false.
        /// </summary>
        public SqlCeProvider(string databasePath, bool isExclusive, bool isNetworkAccess) : base(databasePath, (isExclusive || !isNetworkAccess))
        {
            // Must be assigned before the two connection strings are built, because both builders
            // read it to decide on exclusive file mode.
            _isExclusiveAccess = isExclusive;

            ConnectionString = CreateConnectionString(databasePath);
            CheckConnectionString = CreateCheckConnectionString(databasePath);

            _connection = new SqlCeConnection(ConnectionString);
            _checkConnection = new SqlCeConnection(CheckConnectionString);

            // A missing file is not created here; that happens through CreateDatabase.
            if (File.Exists(databasePath))
            {
                // The slower verify and repair runs only when the quick open failed for a reason
                // other than another process holding the file.
                if (!TryQuickOpen())
                {
                    VerifyAndRepairDatabase(databasePath);
                }
            }

            if (_isPermanentConnection && CanOpen())
            {
                _connection.Open();
            }
        }

        /// <summary>
        /// Opens and closes the check connection to test the file: it returns true on success and
        /// false on any other failure, and throws NetworkBusyException when the file is locked.
        /// </summary>
        private bool TryQuickOpen()
        {
            try
            {
                _checkConnection.Open();
                return true;
            }
            catch (SqlCeException e) when (e.NativeError == DatabaseLockedByAnotherProcessNativeError)
            {
                throw new NetworkBusyException();
            }
            catch
            {
                return false;
            }
            finally
            {
                // Closing is best effort, so an error here cannot replace the result or exception
                // of the try block.
                try
                {
                    if (_checkConnection.State != System.Data.ConnectionState.Closed)
                    {
                        _checkConnection.Close();
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Returns whether the selected or the default location was used, as decided by the private
        /// CreateDatabase overload.
        /// </summary>
        public override StorageLocationType CreateDatabase(IStorageSchema schema, string defaultPath)
        {
            var creationType = CreateDatabase(defaultPath);
            OpenConnection();

            BeginTransaction();
            var isSuccess = false;
            try
            {
                foreach (var script in schema.GetCreationScripts())
                {
                    Execute(script);
                }
                CommitTransaction();
                isSuccess = true;
            }
            catch
            {
                // Any failing script rolls back the whole transaction and rethrows; the finally
                // block then closes the connection and removes the partly built file.
                RoolbackTransaction();
                throw;
            }
            finally
            {
                CloseConnection();
                // isSuccess stays false if CommitTransaction throws, so the file is deleted in
                // that case too.
                if (!isSuccess)
                {
                    TryDeleteCreatedFile();
                }
            }


            return creationType;
        }

        protected override string CreateConnectionString(string databasePath)
        {
            var exclusive = _isExclusiveAccess ? "File Mode=Exclusive;" : string.Empty;
            return string.Format(
                "Data Source={0}; Max Database Size=4091; Max Buffer Size={1}; File Access Retry Timeout=10; {2}",
                databasePath, 256, exclusive);
        }

        /// <summary>
        /// Unlike the main string, the check string carries no size, buffer or retry settings, only
        /// the path and optional exclusive mode.
        /// </summary>
        protected override string CreateCheckConnectionString(string databasePath)
        {
            var exclusive = _isExclusiveAccess ? "File Mode=Exclusive;" : string.Empty;
            return string.Format("Data Source={0}; {1}", databasePath, exclusive);
        }

        /// <summary>
        /// If creation at the current path throws, the provider is rebuilt around defaultPath; the
        /// second attempt is unguarded, so its failure reaches the caller.
        /// </summary>
        private StorageLocationType CreateDatabase(string defaultPath)
        {
            var creationType = StorageLocationType.Selected;
            try
            {
                CreateDatabaseFile();
            }
            catch
            {
                DatabasePath = defaultPath;
                ConnectionString = CreateConnectionString(defaultPath);
                CheckConnectionString = CreateCheckConnectionString(defaultPath);
                // The old connections are disposed because they are bound to the previous path.
                _connection.Dispose();
                _checkConnection.Dispose();
                _connection = new SqlCeConnection(ConnectionString);
                _checkConnection = new SqlCeConnection(CheckConnectionString);
                CreateDatabaseFile();
                creationType = StorageLocationType.Default;
            }

            if (_isPermanentConnection)
            {
                _connection.Open();
            }

            return creationType;
        }

        private void CreateDatabaseFile()
        {
            using (var engine = new SqlCeEngine(ConnectionString))
            {
                engine.CreateDatabase();
            }
        }

        private void TryDeleteCreatedFile()
        {
            try
            {
                if (File.Exists(DatabasePath)) { File.Delete(DatabasePath); }
            }
            catch { }
        }

        /// <summary>
        /// Uses a plain connection string without exclusive mode; a valid file is left untouched,
        /// and any repair failure becomes DatabaseCorruptedException carrying the path.
        /// </summary>
        private void VerifyAndRepairDatabase(string databasePath)
        {
            var connectionString = string.Format("Data Source={0}", databasePath);
            using (var engine = new SqlCeEngine(connectionString))
            {
                bool isValid;
                try
                {
                    isValid = engine.Verify(VerifyOption.Default);
                }
                catch (SqlCeException e) when (e.NativeError == DatabaseLockedByAnotherProcessNativeError)
                {
                    throw new NetworkBusyException();
                }
                if (isValid) { return; }

                try
                {
                    engine.Repair(connectionString, RepairOption.RecoverAllPossibleRows);
                    return;
                }
                catch (System.Exception e)
                {
                    throw new DatabaseCorruptedException(databasePath, e);
                }
            }
        }
    }
}
