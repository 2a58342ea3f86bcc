/*
 * MEF-exported factory that hands out the engines for a check: the selected built-in engine, if
 * any, followed by a user dictionary engine. The Word and Hunspell engines are created on first
 * request and then reused for later calls. A new user dictionary engine is created on every
 * enumeration.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Soltenor.Spelling.Checks.Engines.Interfaces;
using Soltenor.Spelling.Checks.Services.Implementations;
using Soltenor.Spelling.Checks.Services.Interfaces;
using Soltenor.Spelling.Domain;
using Soltenor.Utilities.Languages;

namespace Soltenor.Spelling.Checks.Engines.Implementations
{
    [Export(typeof(ISpellingEngineFactory))]
    internal class SpellingEngineFactory : ISpellingEngineFactory
    {
        private readonly IDictionariesService _hunspellDictionariesService;
        private readonly IDictionariesService _userDictionariesService;
        private readonly ILanguageService _languageService;

        private WordSpellingEngine _wordEngine;
        private HunspellSpellingEngine _hunspellEngine;

        /// <summary>
        /// Both parameters share the IDictionariesService interface, so the Import contract types
        /// decide which export fills each one.
        /// </summary>
        [ImportingConstructor]
        public SpellingEngineFactory([Import(typeof(HunspellDictionariesService))] IDictionariesService hunspellDictionariesService,
                                     [Import(typeof(UserDictionariesService))] IDictionariesService userDictionariesService,
                                     ILanguageService languageService)
        {
            _hunspellDictionariesService = hunspellDictionariesService;
            _userDictionariesService = userDictionariesService;
            _languageService = languageService;
        }

        /// <summary>
        /// Runs as an iterator, so no engine is created until the result is enumerated. Any type
        /// other than Word or Hunspell yields only the user dictionary engine.
        /// </summary>
        public IEnumerable<ISpellingEngine> GetEngines(SpellingEngineType selectiveEngineType)
        {
            switch (selectiveEngineType)
            {
                case SpellingEngineType.Word:
                    yield return _wordEngine ?? (_wordEngine = new WordSpellingEngine(_languageService));
                    break;

                case SpellingEngineType.Hunspell:
                    yield return _hunspellEngine ?? (_hunspellEngine = new HunspellSpellingEngine(_hunspellDictionariesService));
                    break;
            }

            // Reached after every switch case, so each enumeration ends with this engine and
            // yields one or two engines.
            yield return new UserDictionarySpellingEngine(_userDictionariesService);
        }
    }
}
