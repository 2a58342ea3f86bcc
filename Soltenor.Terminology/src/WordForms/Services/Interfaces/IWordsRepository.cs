/*
 * Disposable repository of stored word models that looks words up by text, numeric language code
 * and case sensitivity, and offers GetWordsYongerThan for a date.
 */
using System;
using System.Collections.Generic;

using Soltenor.Core.AppSettings.Models;

using Soltenor.DataStorage.Repositories;

using Soltenor.Terminology.WordForms.Models;

namespace Soltenor.Terminology.WordForms.Services.Interfaces
{
    public interface IWordsRepository : IStorageRepository<WordModel>, IDisposable
    {
        IEnumerable<WordModel> GetWords(string word, int languageCode, bool isCaseSensitive);

        IEnumerable<WordModel> GetWordsYongerThan(DateTime date);
    }
}
