/*
 * Builds the spelling checkers for a request by asking each engine of the requested type whether
 * it can check the requested language. A usable engine yields a real SpellingChecker. A problem
 * yields a FakeSpellingChecker carrying a formatted message and details: unsupported language,
 * corrupted dictionary, or a dictionary that can't be downloaded. Engines are kept in _engines and
 * reused while the requested engine type stays the same. Switching types stops the old engines
 * before the new ones are fetched and started.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Spelling.Checks.Checkers.Interfaces;
using Soltenor.Spelling.Checks.Engines.Interfaces;
using Soltenor.Spelling.Domain;
using Soltenor.Spelling.Domain.Criterias;
using Soltenor.Spelling.Resources;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Languages;

namespace Soltenor.Spelling.Checks.Checkers.Implementations
{
    [Export(typeof(ISpellingCheckerFactory))]
    internal class SpellingCheckerFactory : ISpellingCheckerFactory
    {
        private readonly ISpellingEngineFactory _spellingEngineFactory;

        /// <summary>
        /// Engines started for _activeEngine; the whole list is replaced, not merged, when the type
        /// changes.
        /// </summary>
        private List<ISpellingEngine> _engines = new List<ISpellingEngine>();
        /// <summary>
        /// Because the list starts empty under Undefined, the first request for any other type
        /// builds and starts engines, while a request for Undefined returns nothing.
        /// </summary>
        private SpellingEngineType _activeEngine = SpellingEngineType.Undefined;

        [ImportingConstructor]
        public SpellingCheckerFactory(ISpellingEngineFactory spellingEngineFactory)
        {
            _spellingEngineFactory = spellingEngineFactory;
        }

        /// <summary>
        /// Iterator method: engine switching and availability checks run only when the result is
        /// enumerated. One engine can yield several checkers if more than one result flag is set.
        /// </summary>
        public IEnumerable<ISpellingChecker> GetCheckers(SpellingCheckerCriteria criteria)
        {
            var engines = GetEngines(criteria.EngineType);

            foreach (var engine in engines)
            {
                var result = engine.CheckSpellingAvailability(criteria.Language);

                if (result.IsResolved)
                {
                    yield return new SpellingChecker(engine);
                }

                // No error checker is produced for an unresolved language, even when the engine
                // reports it unsupported.
                if (result.NotSupported && criteria.Language.Id != Language.Unresolved.Id)
                {
                    var message = string.Format(Messages.LanguageNotSupportedMessage, criteria.Language.EnglishName);
                    var details = string.Format(Messages.LanguageNotSupportedDetails, engine.EngineName, criteria.Language.EnglishName);

                    // Languages without an English name are skipped.
                    var availableLanguageNames = engine.GetAvailableLanguages()
                        .Select(x => x.EnglishName)
                        .Where(x => !string.IsNullOrEmpty(x) && !x.Equals("Default", StringComparison.OrdinalIgnoreCase))
                        .OrderBy(x => x)
                        .ToList();

                    if (availableLanguageNames.Any())
                    {
                        // Two available languages, say French and English, append a blank line,
                        // the title, then "English" and "French" on separate lines.
                        details += $"{Environment.NewLine}{Environment.NewLine}{Messages.SupportedLanguagesTitle}{Environment.NewLine}{availableLanguageNames.ToDelimitedString(Environment.NewLine)}";
                    }
                    else
                    {
                        details += $"{Environment.NewLine}{Environment.NewLine}{Messages.GetLanguagesError}";
                    }

                    yield return new FakeSpellingChecker(message, details);
                }

                if (result.IsCorrupted)
                {
                    var message = string.Format(Messages.DictionaryCorruptedMessage, engine.EngineName, criteria.Language.EnglishName);
                    var details = string.Format(Messages.DictionaryCorruptedDetails, engine.EngineName, criteria.Language.EnglishName);

                    yield return new FakeSpellingChecker(message, details);
                }

                if (result.CannotDownloadDictionary)
                {
                    var message = string.Format(Messages.DictionaryCannotBeDownloadedMessage, engine.EngineName, criteria.Language.EnglishName);
                    var details = string.Format(Messages.DictionaryCannotBeDownloadedDetails, engine.EngineName, criteria.Language.EnglishName);

                    yield return new FakeSpellingChecker(message, details);
                }
            }
        }

        private IEnumerable<ISpellingEngine> GetEngines(SpellingEngineType engineType)
        {
            // A repeat request for the same type returns the engines already started, without
            // restarting them.
            if (_activeEngine != engineType)
            {
                foreach (var engine in _engines)
                {
                    // Stopping happens before the list is overwritten, since afterwards the old
                    // engines are no longer reachable.
                    engine.Stop();
                }

                _engines = _spellingEngineFactory.GetEngines(engineType).ToList();

                foreach (var engine in _engines)
                {
                    engine.Start();
                }

                _activeEngine = engineType;
            }

            return _engines;
        }
    }
}
