/*
 * Builds a suggestions view model for a word in a language. The suggestion list arrives as a
 * delegate rather than a ready list, and ClearCache empties the service's cache.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Soltenor.Spelling.ViewModels.Report;
using Soltenor.Utilities.Languages;

namespace Soltenor.Spelling.Infrastructure.Services.Interfaces
{
    public interface ISpellingSuggestionService
    {
        SuggestionsViewModel Get(string word, Language language, Func<List<string>> suggestions);
        void ClearCache();
    }
}
