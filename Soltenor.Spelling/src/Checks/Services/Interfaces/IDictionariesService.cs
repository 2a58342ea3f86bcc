/*
 * Loads and unloads dictionaries, lists the languages they make available, and returns the
 * dictionary helper that matches a language criteria.
 */
using System.Collections.Generic;
using Soltenor.Spelling.Checks.Helpers.Interfaces;
using Soltenor.Spelling.Domain.Criterias;
using Soltenor.Utilities.Languages;

namespace Soltenor.Spelling.Checks.Services.Interfaces
{
    public interface IDictionariesService
    {
        void LoadDictionaries();
        void UnloadDictionaries();

        IEnumerable<Language> GetAvailableLanguages();
        IDictionaryHelper GetDictionary(SpellingLanguageCriteria criteria);
    }
}
