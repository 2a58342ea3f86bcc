/*
 * Shared connection and transaction handling for the database providers. Subclasses fill the
 * connection strings and the two connection fields. This class opens and closes the main
 * connection around each operation unless the connection is permanent, keeps at most one
 * transaction on it, and attaches that transaction to every command from GetCommand. A separate
 * check connection only tests whether the database can be opened. SQL CE lock errors become
 * NetworkBusyException during work and LicenseRestrictionException during the open check.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using Soltenor.Core.Exceptions;
using Soltenor.DataStorage.Domain;
using Soltenor.DataStorage.Schemas;

namespace Soltenor.DataStorage.Providers
{
    internal abstract class BaseDataProvider : IDataProvider
    {
        //The database is locked by another process.
        private const int DatabaseLockedByAnotherProcessNativeError = 25035;

        /// <summary>
        /// Main connection for all commands. _checkConnection is opened only by CanOpen and is
        /// closed there and in Dispose.
        /// </summary>
        protected IDbConnection _connection;
        protected IDbConnection _checkConnection;
        protected IDbTransaction _transaction;

        /// <summary>
        /// When true, OpenConnection and CloseConnection do nothing, and the connection stays as
        /// the subclass left it until Dispose.
        /// </summary>
        protected bool _isPermanentConnection;

        public string ConnectionString { get; protected set; }
        protected string CheckConnectionString { get; set; }
        public string DatabasePath { get; protected set; }

        protected BaseDataProvider(string databasePath, bool isPermanentConnection)
        {
            DatabasePath = databasePath;
            _isPermanentConnection = isPermanentConnection;
        }

        /// <summary>
        /// Opens the connection, runs the action and always calls CloseConnection afterwards, which
        /// is a no-op for permanent connections or while a transaction is open. A SQL CE lock error
        /// becomes NetworkBusyException, and any other error passes through unchanged.
        /// </summary>
        public T ExecuteSafety<T>(Func<T> action)
        {
            try
            {
                OpenConnection();
                return action();
            }
            catch (SqlCeException ex)
            {
                if (ex.NativeError == DatabaseLockedByAnotherProcessNativeError)
                {
                    throw new NetworkBusyException();
                }
                throw;
            }
            finally
            {
                CloseConnection();
            }
        }

        public virtual void OpenConnection()
        {
            if (!_isPermanentConnection && _connection != null && _connection.State != ConnectionState.Open)
            {
                _connection.Open();
            }
        }
        public virtual void CloseConnection()
        {
            // An open transaction keeps the connection open, so commands run between
            // BeginTransaction and CommitTransaction or RoolbackTransaction share it.
            if (!_isPermanentConnection && _connection != null && _connection.State != ConnectionState.Closed && _transaction == null)
            {
                _connection.Close();
            }
        }

        /// <summary>
        /// Returns false on any failure to open the check connection, except the SQL CE lock error,
        /// which throws LicenseRestrictionException. The finally block closes the check connection
        /// even after a failed open.
        /// </summary>
        public bool CanOpen()
        {
            var result = false;

            try
            {
                _checkConnection.Open();
                result = true;
            }
            catch (SqlCeException ex)
            {
                if (ex.NativeError == DatabaseLockedByAnotherProcessNativeError)
                {
                    throw new LicenseRestrictionException();
                }
            }
            catch { }
            finally
            {
                _checkConnection.Close();
            }

            return result;
        }

        /// <summary>
        /// A second call while a transaction exists reuses that transaction instead of starting
        /// another.
        /// </summary>
        public void BeginTransaction()
        {
            OpenConnection();
            if (_transaction == null)
            {
                _transaction = _connection.BeginTransaction();
            }
        }

        /// <summary>
        /// The transaction reference is cleared before CloseConnection runs, because
        /// CloseConnection does nothing while a transaction is still set.
        /// </summary>
        public void CommitTransaction()
        {
            if (_transaction != null)
            {
                _transaction.Commit();
            }
            _transaction = null;
            CloseConnection();
        }

        public void RoolbackTransaction()
        {
            if (_transaction != null)
            {
                _transaction.Rollback();
            }
            _transaction = null;
            CloseConnection();
        }

        /// <summary>
        /// Unlike Execute and ExecuteScalar, this neither opens nor closes the connection. Callers
        /// such as GetById wrap it in ExecuteSafety.
        /// </summary>
        public IDataReader ExecuteReader(string sql)
        {
            IDbCommand cmd = GetCommand();
            cmd.CommandText = sql;
            return cmd.ExecuteReader();
        }

        public void Execute(string sql)
        {
            IDbCommand cmd = GetCommand();
            cmd.CommandText = sql;
            ExecuteSafety(cmd.ExecuteNonQuery);
        }

        public object ExecuteScalar(string sql)
        {
            IDbCommand cmd = GetCommand();
            cmd.CommandText = sql;
            return ExecuteSafety(cmd.ExecuteScalar);
        }

        /// <summary>
        /// Every command carries the current transaction, or null when none is open.
        /// </summary>
        public IDbCommand GetCommand()
        {
            IDbCommand cmd = _connection.CreateCommand();
            cmd.Transaction = _transaction;
            return cmd;
        }

        protected abstract string CreateConnectionString(string databasePath);
        protected abstract string CreateCheckConnectionString(string databasePath);

        public abstract StorageLocationType CreateDatabase(IStorageSchema schema, string defaultPath);

        public bool IsCorrectDatabase()
        {
            try
            {
                OpenConnection();

                // The database counts as valid only when both the WordForms and Words tables
                // exist.
                var count = (int)ExecuteScalar("SELECT Count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME IN ('WordForms', 'Words')");

                return count >= 2;
            }
            finally
            {
                CloseConnection();
            }
        }

        public bool HasTable(string tableName)
        {
            // Single quotes in the name are doubled so that it stays one SQL string literal. A
            // null name gives an empty literal.
            var sql = $"SELECT Count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = '{tableName?.Replace("'", "''")}'";
            try
            {
                OpenConnection();
                return (int)ExecuteScalar(sql) > 0;
            }
            finally
            {
                CloseConnection();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the transaction first, then closes and disposes both connections, setting each
        /// field to null.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_transaction != null)
                {
                    _transaction.Dispose();
                    _transaction = null;
                }

                if (_connection != null)
                {
                    if (_connection.State != ConnectionState.Closed)
                    {
                        _connection.Close();
                    }
                    _connection.Dispose();
                    _connection = null;
                }

                if (_checkConnection != null)
                {
                    if (_checkConnection.State != ConnectionState.Closed)
                    {
                        _checkConnection.Close();
                    }
                    _checkConnection.Dispose();
                    _checkConnection = null;
                }
            }
        }
    }
}
