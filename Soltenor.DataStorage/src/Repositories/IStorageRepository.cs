/*
 * Defines a per-type persistence contract for saving, deleting, fetching and clearing records,
 * with explicit transaction control and disposal.
 */
using System;
using System.Collections.Generic;
using Soltenor.DataStorage.Models;

namespace Soltenor.DataStorage.Repositories
{
    /// <summary>
    /// The new() constraint lets implementations create T instances themselves.
    /// </summary>
    public interface IStorageRepository<T> : IDisposable where T : BaseModel, new()
    {
        void Delete(T model);
        void Save(T model);
        IEnumerable<T> GetAll();
        T GetById(object id);
        void ClearAll();
        void BeginTransaction();
        void CommitTransaction();
        void RollbackTransaction();
    }
}
