/*
 * Engine that checks words against the user's own dictionaries through the service it is given. It
 * reports every language as resolved and skips the base-class result cache.
 */
using System.Collections.Generic;
using Soltenor.Spelling.Checks.Engines.Interfaces;
using Soltenor.Spelling.Checks.Extensions;
using Soltenor.Spelling.Checks.Helpers.Interfaces;
using Soltenor.Spelling.Checks.Services.Interfaces;
using Soltenor.Spelling.Domain;
using Soltenor.Spelling.Domain.Criterias;
using Soltenor.Spelling.Resources;
using Soltenor.Utilities.Languages;

namespace Soltenor.Spelling.Checks.Engines.Implementations
{
    /// <summary>
    /// Checks against user's dictionaries.
    /// </summary>
    internal class UserDictionarySpellingEngine : BaseHunspellSpellingEngine
    {
        public override string EngineName => Messages.UserDictionariesEngineName;
        public override SpellingEngineType EngineType => SpellingEngineType.UserDictionary;

        public UserDictionarySpellingEngine(IDictionariesService dictionariesService) : base(dictionariesService) { }

        public override IEnumerable<Language> GetAvailableLanguages()
        {
            // Unlike the Hunspell engine, it lists whatever languages the user dictionaries
            // service reports.
            return _dictionariesService.GetAvailableLanguages();
        }

        public override ResolveSpellingLanguageResult CheckSpellingAvailability(Language language)
        {
            // No corrupt, unsupported or download failure is ever reported, whatever the language.
            return new ResolveSpellingLanguageResult {IsResolved = true};
        }

        public override CheckSpellingResult Check(string word, SpellingOptions options)
        {
            // Calls CheckInternal directly, so every call re-checks the word, nothing is cached,
            // and SuggestionEnabled is not updated from the options.
            return CheckInternal(word, options);
        }
    }
}
