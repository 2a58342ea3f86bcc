/*
 * Reads and clears rows of the WordForms table through the shared storage repository base, running
 * each query inside the provider's ExecuteSafety wrapper.
 */
using System;
using System.Collections.Generic;
using Soltenor.DataStorage.Extensions;
using Soltenor.DataStorage.Helpers;
using Soltenor.DataStorage.Providers;
using Soltenor.DataStorage.Repositories;
using Soltenor.Terminology.WordForms.Models;
using Soltenor.Terminology.WordForms.Services.Interfaces;

namespace Soltenor.Terminology.WordForms.Services.Implementations
{
    internal class WordFormsRepository : BaseStorageRepository<WordFormModel>, IWordFormsRepository
    {
        public WordFormsRepository(IDataProvider provider, IQueryHelper helper) : base(provider, helper)
        {
        }

        public void ClearAll()
        {
            // Deletes every row of the table; the returned true is discarded.
            _provider.ExecuteSafety(() =>
            {
                _provider.Execute(_helper.GetDeleteAllQuery(TableName));
                return true;
            });
        }

        public IEnumerable<WordFormModel> GetForms(Guid wordId)
        {
            // Returns every form row for the word with no IsDeleted filter; ToValidSqlValue writes
            // the Guid into the SQL text.
            var query = $"{_helper.GetSelectQuery(TableName)} WHERE WordId = {wordId.ToValidSqlValue()}";
            return _provider.ExecuteSafety(() => _provider.ExecuteReader(query).ToModels<WordFormModel>());
        }

        /// <summary>
        /// These route the interface's transaction calls to the base class's implementations.
        /// </summary>
        void IStorageRepository<WordFormModel>.BeginTransaction() => base.BeginTransaction();

        void IStorageRepository<WordFormModel>.CommitTransaction() => base.CommitTransaction();

        void IStorageRepository<WordFormModel>.RollbackTransaction() => base.RollbackTransaction();
    }
}
