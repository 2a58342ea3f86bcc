/*
 * Stands in for a real dictionary: adds and updates are ignored, enumeration and suggestions come
 * back empty, and lookups always succeed.
 */
using System.Collections.Generic;
using System.Linq;

namespace Soltenor.Spelling.Checks.Helpers.Implementations
{
    abstract class FakeDictionaryHelper : Interfaces.IDictionaryHelper
    {
        public void AddWord(string word)
        {
        }

        public bool FindWord(string word)
        {
            // Every word counts as found, so a checker using this helper flags nothing.
            return true;
        }

        public void UpdateWords(IEnumerable<string> words)
        {
        }

        public IEnumerable<string> GetAllWords()
        {
            return Enumerable.Empty<string>();
        }

        public List<string> GetSuggestions(string word)
        {
            return new List<string>();
        }
    }
}
