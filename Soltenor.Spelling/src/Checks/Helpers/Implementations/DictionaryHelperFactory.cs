/*
 * Builds dictionary helpers and finds the user dictionary of a language. CreateHelper wraps a
 * given DevExpress helper together with the Hunspell suggestion service. GetUserDictionaryHelper
 * takes the language's alphabet from the culture settings and asks the user dictionaries service,
 * which is created only when it is first read.
 */
using System;
using System.ComponentModel.Composition;
using DevExpress.XtraSpellChecker;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Spelling.Checks.Helpers.Interfaces;
using Soltenor.Spelling.Checks.Services.Implementations;
using Soltenor.Spelling.Checks.Services.Interfaces;
using Soltenor.Spelling.Domain.Criterias;
using Soltenor.Utilities.Languages;

namespace Soltenor.Spelling.Checks.Helpers.Implementations
{
    /// <summary>
    /// Wraps dictionary helpers for the dictionaries services, and gives the user dictionary of a
    /// language (the same helper the user dictionary engine checks with).
    /// </summary>
    [Export(typeof(IDictionaryHelperFactory))]
    internal class DictionaryHelperFactory : IDictionaryHelperFactory
    {
        private readonly IHunspellSuggestionService _suggestionService;
        private readonly IAppSettingsService _settingsService;
        // Lazy: the user dictionaries service imports this factory in turn.
        private readonly Lazy<UserDictionariesService> _userDictionariesService;

        [ImportingConstructor]
        public DictionaryHelperFactory(IHunspellSuggestionService suggestionService, IAppSettingsService settingsService,
            Lazy<UserDictionariesService> userDictionariesService)
        {
            _suggestionService = suggestionService;
            _settingsService = settingsService;
            _userDictionariesService = userDictionariesService;
        }

        public IDictionaryHelper CreateHelper(DictionaryHelper helper)
        {
            // Each call returns a new wrapper, and all of the wrappers share one suggestion
            // service.
            return new HunspellDictionaryHelper(helper, _suggestionService);
        }

        public IDictionaryHelper GetUserDictionaryHelper(Language language)
        {
            // The alphabet is read from the settings at call time, so a later change of alphabet
            // selects a different dictionary.
            var criteria = new SpellingLanguageCriteria
            {
                Language = language,
                Alphabet = _settingsService.Settings.GetCultureSettings(language).Alphabets.Alphabet.Value
            };
            // The first call creates the service and later calls reuse it.
            return _userDictionariesService.Value.GetDictionary(criteria);
        }
    }
}
