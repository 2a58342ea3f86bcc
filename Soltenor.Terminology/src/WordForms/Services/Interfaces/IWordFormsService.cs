/*
 * Contract for the word forms service used by the checkers: selecting storage by path, looking up
 * forms for one or many words in a language, producing normalized variations, and saving,
 * deleting, clearing and flushing forms.
 */
using System.Collections.Generic;

using Soltenor.DataStorage.Domain;
using Soltenor.DataStorage.Storages;

using Soltenor.Terminology.WordForms.Models;

using Soltenor.Utilities.Comparers;
using Soltenor.Utilities.Languages;

namespace Soltenor.Terminology.WordForms.Services.Interfaces
{
    public interface IWordFormsService
    {
        SetStorageResult SetStorage(string path);

        IStorage GetCurrentStorage();

        IEnumerable<WordForm> GetForms(string word, Language language);

        IEnumerable<WordForm> GetForms(IEnumerable<string> words, Language language);

        WordForm Get(string word, Language language);

        /// <summary>
        /// The checkers pass correct or forbidden translations here, then search the target for
        /// each returned string.
        /// </summary>
        IEnumerable<string> GetNormalizedVariations(
            List<string> words, Language language, bool isCaseSensitive);

        void Save(WordForm wordForm);

        void Save(IEnumerable<WordForm> wordForms);

        IEnumerable<WordForm> GetAll();

        void ClearAll();

        void Delete(WordForm wordForm);

        void Flush();
    }
}
