/*
 * Engine backed by Hunspell dictionaries. Word checking and the _dictionariesService field come
 * from its base class. It decides whether a language is usable by asking the dictionaries service
 * for a dictionary helper and testing that helper's concrete type.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Spelling.Checks.Engines.Interfaces;
using Soltenor.Spelling.Checks.Extensions;
using Soltenor.Spelling.Checks.Helpers.Implementations;
using Soltenor.Spelling.Checks.Services.Interfaces;
using Soltenor.Spelling.Domain;
using Soltenor.Spelling.Domain.Criterias;
using Soltenor.Spelling.Resources;
using Soltenor.Utilities.Languages;

namespace Soltenor.Spelling.Checks.Engines.Implementations
{
    /// <summary>
    /// Spelling engine, which uses hunspell dictionaries.
    /// </summary>
    internal class HunspellSpellingEngine : BaseHunspellSpellingEngine
    {
        public override string EngineName => Messages.HunspellEngineName;
        public override SpellingEngineType EngineType => SpellingEngineType.Hunspell;

        public HunspellSpellingEngine(IDictionariesService dictionariesService) : base(dictionariesService) { }

        public override IEnumerable<Language> GetAvailableLanguages()
        {
            // Returns an empty sequence, so callers that enumerate this engine's languages get
            // none from it.
            return Enumerable.Empty<Language>();
        }

        public override ResolveSpellingLanguageResult CheckSpellingAvailability(Language language)
        {
            var criteria = new SpellingLanguageCriteria {Language = language};
            var dictionaryHelper = _dictionariesService.GetDictionary(criteria);

            var isCorrupted = dictionaryHelper is CorruptedDictionaryHelper;
            var notSupported = dictionaryHelper is NotSupportedDictionaryHelper;
            var cannotDownload = dictionaryHelper is CannotDownloadDictionaryHelper;

            // The language counts as resolved only when the helper is none of the three failure
            // types. Any other helper, such as one for a loaded dictionary, gives IsResolved true
            // with all three flags false.
            return new ResolveSpellingLanguageResult
                   {
                       IsCorrupted = isCorrupted,
                       NotSupported = notSupported,
                       CannotDownloadDictionary = cannotDownload,
                       IsResolved = isCorrupted == false && notSupported == false && cannotDownload == false
                   };
        }
    }
}
