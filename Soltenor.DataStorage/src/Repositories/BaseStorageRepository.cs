/*
 * Generic repository for models derived from BaseModel. It takes table and key names from the
 * model type and runs SQL built by IQueryHelper through an IDataProvider. Saving inserts new
 * models and updates existing ones. Deleting only sets IsDeleted and updates the row, and reads
 * skip deleted rows. The constructor opens the provider's connection, disposal closes it, and the
 * transaction calls pass straight to the provider.
 */
using System;
using System.Collections.Generic;
using Soltenor.DataStorage.Extensions;
using Soltenor.DataStorage.Helpers;
using Soltenor.DataStorage.Models;
using Soltenor.DataStorage.Providers;

namespace Soltenor.DataStorage.Repositories
{
    public abstract class BaseStorageRepository<T> : IDisposable where T : BaseModel, new()
    {
        protected readonly IDataProvider _provider;
        protected readonly IQueryHelper _helper;

        private bool _disposed;

        protected string TableName => typeof(T).GetTableName();
        protected string PrimaryKeyName => typeof(T).GetPrimaryKeyName();

        protected BaseStorageRepository(IDataProvider provider, IQueryHelper helper)
        {
            _provider = provider;
            _helper = helper;
            _provider.OpenConnection();
        }
        protected virtual void Update(T model)
        {
            // The key is removed from the SET list and appears only in the WHERE clause.
            var data = model.ToHashtable();
            data.Remove(model.GetPrimaryKeyName());
            var query = _helper.GetUpdateQuery(data, model.GetTableName(), model.GetPrimaryKeyName(), model.GetPrimaryKeyValue());
            _provider.Execute(query);
        }

        public virtual void Delete(T model)
        {
            model.IsDeleted = true;
            Update(model);
        }

        protected virtual void Insert(T model)
        {
            var data = model.ToHashtable();
            // An identity key is left to the database, so it is left out of the insert. Other keys
            // are inserted with the rest of the columns.
            if (model.IsPrimaryKeyIdentity())
            {
                data.Remove(model.GetPrimaryKeyName());
            }
            var query = _helper.GetInsertQuery(data, model.GetTableName());
            _provider.Execute(query);
        }

        public virtual void Save(T model)
        {
            if (model.IsNew)
            {
                Insert(model);
            }
            else
            {
                Update(model);
            }
        }

        public virtual IEnumerable<T> GetAll()
        {
            // Rows flagged as deleted are excluded, as in GetById; the flag is a parameter.
            var command = _provider.GetCommand();
            command.CommandText = $"{_helper.GetSelectQuery(TableName)} WHERE IsDeleted = @isDeleted";
            var isDeleted = command.CreateParameter();
            isDeleted.ParameterName = "@isDeleted";
            isDeleted.Value = false;
            command.Parameters.Add(isDeleted);
            // The reader is turned into models inside ExecuteSafety, so the connection is still
            // open while the rows are read.
            return _provider.ExecuteSafety(() => command.ExecuteReader().ToModels<T>());                        
        }

        public virtual T GetById(object id)
        {
            var type = typeof(T);
            // Unlike GetAll, both the key and the deleted flag are written into the query as
            // literals through ToValidSqlValue.
            var query = $"{_helper.GetSelectQuery(TableName)} WHERE {type.GetPrimaryKeyName()} = {id.ToValidSqlValue()} AND IsDeleted = {false.ToValidSqlValue()}";
            return _provider.ExecuteSafety(() => _provider.ExecuteReader(query).ToModel<T>());
        }

        public void BeginTransaction()
        {
            _provider.BeginTransaction();
        }

        public void CommitTransaction()
        {
            _provider.CommitTransaction();
        }
        public void RollbackTransaction()
        {
            _provider.RoolbackTransaction();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer passes false and touches nothing, since the provider may already have been
        /// finalized. The _disposed flag makes repeated Dispose calls harmless.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }
            if (disposing)
            {
                _provider.CloseConnection();
            }
            _disposed = true;
        }

        ~BaseStorageRepository()
        {
            Dispose(false);
        }
    }
}
