/*
 * Produces a list of suggestions for a word from a given DevExpress dictionary helper.
 */
using System.Collections.Generic;
using DevExpress.XtraSpellChecker;

namespace Soltenor.Spelling.Checks.Services.Interfaces
{
    public interface IHunspellSuggestionService
    {
        List<string> GetSuggestions(DictionaryHelper helper, string word);
    }
}
