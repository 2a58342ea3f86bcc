/*
 * Keeps a history of LanguagePair values: read the whole list or add one pair.
 */
using System.Collections.Generic;
using Soltenor.Utilities.Languages;

namespace Soltenor.Presentation.Languages.Interfaces
{
    public interface ILanguageHistoryService
    {
        IEnumerable<LanguagePair> GetLanguageHistory();

        void AddLanguagePairToHistory(LanguagePair languagePair);
    }
}
