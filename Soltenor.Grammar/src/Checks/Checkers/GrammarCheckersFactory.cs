/*
 * Builds the checker that one grammar check will use for a set of check criteria. It asks the
 * engine factory for the engine of the requested type and tests the target language against it. A
 * supported language yields a GrammarChecker around that engine. Any other language yields a
 * FakeGrammarChecker carrying a localized message, and a description that lists the languages the
 * engine does support when it has any.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Grammar.Checks.Engines;
using Soltenor.Grammar.Domain;
using Soltenor.Utilities.Extensions;

namespace Soltenor.Grammar.Checks.Checkers
{
    [Export(typeof(IGrammarCheckersFactory))]
    class GrammarCheckersFactory : IGrammarCheckersFactory
    {
        private readonly IGrammarEngineFactory _grammarEngineFactory;

        [ImportingConstructor]
        public GrammarCheckersFactory(IGrammarEngineFactory grammarEngineFactory)
        {
            _grammarEngineFactory = grammarEngineFactory;
        }

        public IGrammarChecker CreateChecker(GrammarEngineType engineType, CheckCriteria criteria)
        {
            // Getting the engine starts its host when it is not running, so the supported-language
            // list below reflects a started host.
            var engine = _grammarEngineFactory.GetEngine(engineType);
            // The answer comes from the language table the engine built when its host started,
            // plus its fallback ids.
            if (engine.IsLanguageSupported(criteria.Languages.Target))
            {
                return new GrammarChecker(engine);
            }
            else
            {
                var errorMessage = string.Format(Resources.GrammarMessages.LanguageNotSupported, criteria.Languages.Target.LocalizedName);
                var errorDescription = string.Format(Resources.GrammarMessages.LanguageNotSupportedDetails, criteria.Languages.Target.LocalizedName);

                // Retrieve the list of supported languages from the engine.
                var supportedLanguages = engine.SupportedLanguages
                                               .Select(x => x.EnglishName)
                                               .OrderBy(x => x)
                                               .ToList();

                // Listing them if there is some.
                if (supportedLanguages.Any())
                {
                    // Adds a blank line, the title, then the English names joined by line breaks,
                    // in alphabetical order; with French and German supported, the description
                    // ends with the title and then French and German on their own lines.
                    errorDescription += $"{Environment.NewLine}{Environment.NewLine}{Resources.GrammarMessages.SupportedLanguagesTitle}{Environment.NewLine}{supportedLanguages.ToDelimitedString(Environment.NewLine)}";
                }

                return new FakeGrammarChecker(errorMessage, errorDescription); 
            }
        }
    }
}
