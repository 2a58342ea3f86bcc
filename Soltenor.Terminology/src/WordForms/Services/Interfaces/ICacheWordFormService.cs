/*
 * Contract for a cached word form store: reading all forms or those of one word in a language;
 * saving, deleting and clearing forms; switching or resetting the backing storage; and flushing.
 */
using System.Collections.Generic;

using Soltenor.DataStorage.Storages;

using Soltenor.Terminology.WordForms.Models;

using Soltenor.Utilities.Comparers;
using Soltenor.Utilities.Languages;

namespace Soltenor.Terminology.WordForms.Services.Interfaces
{
    public interface ICacheWordFormService
    {
        IEnumerable<WordForm> GetAll();

        IEnumerable<WordForm> GetForms(string word, Language language);

        void Save(WordForm wordForm);

        void SetRepository(IStorage storage);

        void ResetRepository();

        void ClearAll();

        void Delete(WordForm wordForm);

        void Flush();
    }
}
