/*
 * Describes a change to one word of a language's user dictionary; word and language are fixed at
 * construction, while IsNew and IsRemoved stay settable.
 */
using Soltenor.Utilities.Languages;

namespace Soltenor.Spelling.Domain
{
    public class UserDictionaryChangedMessage
    {
        public string Word { get; private set; }
        public Language Language { get; private set; }
        public bool IsNew { get; set; }
        public bool IsRemoved { get; set; }

        public UserDictionaryChangedMessage(string word, Language language)
        {
            Word = word;
            Language = language;
        }
    }
}
