/*
 * Abstraction over one database: creating it from a schema, controlling the connection and
 * transactions, and running SQL as a reader, a command or a scalar. The migrator calls
 * OpenConnection before ExecuteReader and CloseConnection afterwards, ends each BeginTransaction
 * with CommitTransaction or RoolbackTransaction, and disposes the provider through using.
 */
using System;
using System.Data;
using Soltenor.DataStorage.Domain;
using Soltenor.DataStorage.Schemas;

namespace Soltenor.DataStorage.Providers
{
    public interface IDataProvider : IDisposable
    {
        string ConnectionString { get; }
        string DatabasePath { get; }
        StorageLocationType CreateDatabase(IStorageSchema schema, string defaultPath);

        void OpenConnection();
        void CloseConnection();
        bool CanOpen();

        void BeginTransaction();
        void CommitTransaction();
        void RoolbackTransaction();

        IDataReader ExecuteReader(string sql);
        void Execute(string sql);
        object ExecuteScalar(string sql);
        IDbCommand GetCommand();

        T ExecuteSafety<T>(Func<T> action);

        bool IsCorrectDatabase();
        bool HasTable(string tableName);
    }
}
