/*
 * Creates an IDictionaryHelper from a DevExpress DictionaryHelper, or returns the user dictionary
 * helper for a language.
 */
using DevExpress.XtraSpellChecker;
using Soltenor.Utilities.Languages;

namespace Soltenor.Spelling.Checks.Helpers.Interfaces
{
    public interface IDictionaryHelperFactory
    {
        IDictionaryHelper CreateHelper(DictionaryHelper helper);
        IDictionaryHelper GetUserDictionaryHelper(Language language);
    }
}
