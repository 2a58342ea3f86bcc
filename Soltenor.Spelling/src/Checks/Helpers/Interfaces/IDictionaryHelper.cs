/*
 * Word operations on one dictionary: add a word, test whether a word is present, update words from
 * a sequence, list all words and get suggestions.
 */
using System.Collections.Generic;
using DevExpress.XtraSpellChecker;
using Soltenor.Utilities.Languages;

namespace Soltenor.Spelling.Checks.Helpers.Interfaces
{
    public interface IDictionaryHelper
    {
        void AddWord(string word);
        bool FindWord(string word);
        void UpdateWords(IEnumerable<string> words);
        IEnumerable<string> GetAllWords();
        List<string> GetSuggestions(string word);
    }
}
