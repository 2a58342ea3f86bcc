/*
 * Queries and clears the Words table through the shared repository base, building SQL text with
 * values rendered by ToValidSqlValue.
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
    internal class WordsRepository : BaseStorageRepository<WordModel>, IWordsRepository
    {
        public WordsRepository(IDataProvider provider, IQueryHelper helper) : base(provider, helper)
        {
        }

        /// <summary>
        /// Deletes every row of the table, whether marked deleted or not; the returned true is
        /// discarded.
        /// </summary>
        public void ClearAll()
        {
            _provider.ExecuteSafety(() =>
            {
                _provider.Execute(_helper.GetDeleteAllQuery(TableName));
                return true;
            });
        }

        public IEnumerable<WordModel> GetWords(string word, int languageCode, bool isCaseSensitive)
        {
            // Matches all three keys exactly and leaves out rows marked deleted, so a deleted word
            // is not returned even when its text matches.
            var query = $"{_helper.GetSelectQuery(TableName)} WHERE BaseWord = {word.ToValidSqlValue()} AND Lcid = {languageCode.ToValidSqlValue()} AND IsCaseSensitive = {isCaseSensitive.ToValidSqlValue()} AND IsDeleted = {false.ToValidSqlValue()}";
            return _provider.ExecuteSafety(() => _provider.ExecuteReader(query).ToModels<WordModel>());
        }

        public IEnumerable<WordModel> GetWordsYongerThan(DateTime date)
        {
            // The bound is inclusive and deleted rows are included. The models stamp
            // ModifiedDateTime with UTC time, so date is compared against UTC values.
            var query = $"{_helper.GetSelectQuery(TableName)} WHERE ModifiedDateTime >= {date.ToValidSqlValue()}";
            return _provider.ExecuteSafety(() => _provider.ExecuteReader(query).ToModels<WordModel>());
        }

        /// <summary>
        /// Same forwarding as in the forms repository: the interface's transaction calls run the
        /// base implementations.
        /// </summary>
        void IStorageRepository<WordModel>.BeginTransaction() => base.BeginTransaction();

        void IStorageRepository<WordModel>.CommitTransaction() => base.CommitTransaction();

        void IStorageRepository<WordModel>.RollbackTransaction() => base.RollbackTransaction();
    }
}
