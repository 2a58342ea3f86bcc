/*
 * Adapts a DevExpress-based DictionaryHelper to IDictionaryHelper. Adding and looking up single
 * words pass straight through to the wrapped helper. Bulk replacement and enumeration work
 * directly on the helper's custom dictionary. Suggestions go to an injected service, which is
 * handed the wrapped helper itself.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraSpellChecker;
using Soltenor.Spelling.Checks.Helpers.Interfaces;
using Soltenor.Spelling.Checks.Services.Interfaces;

namespace Soltenor.Spelling.Checks.Helpers.Implementations
{
    class HunspellDictionaryHelper : IDictionaryHelper
    {
        private readonly DictionaryHelper _helper;
        private readonly IHunspellSuggestionService _suggestionService;

        public HunspellDictionaryHelper(DictionaryHelper helper, IHunspellSuggestionService suggestionService)
        {
            _helper = helper;
            _suggestionService = suggestionService;
        }

        public void AddWord(string word)
        {
            _helper.AddWord(word);
        }

        public bool FindWord(string word)
        {
            return _helper.FindWord(word);
        }

        public void UpdateWords(IEnumerable<string> words)
        {
            SpellCheckerCustomDictionary dictionary = _helper.GetCustomDictionary();
            // BeginUpdate and EndUpdate bracket the clear and the add so the dictionary treats the
            // replacement as one batch; EndUpdate must follow AddWords.
            dictionary.BeginUpdate();
            dictionary.Clear();
            // ToList reads the incoming sequence once, and only after Clear has already emptied
            // the dictionary.
            dictionary.AddWords(words.ToList());
            dictionary.EndUpdate();
        }

        public IEnumerable<string> GetAllWords()
        {
            SpellCheckerCustomDictionary dictionary = _helper.GetCustomDictionary();

            // Runs lazily: the custom dictionary is fetched only when enumeration starts, and
            // WordCount is read again on each step.
            for (int i = 0; i < dictionary.WordCount; i++)
            {
                yield return dictionary[i];
            }
        }

        public List<string> GetSuggestions(string word)
        {
            return _suggestionService.GetSuggestions(_helper, word);
        }
    }
}
