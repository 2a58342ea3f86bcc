using System;
using System.ComponentModel.Composition;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;
using Soltenor.Grammar.Domain;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.System;

namespace Soltenor.Grammar.Checks.Engines
{
    /// <summary>
    /// Holds a single WordGrammarEngine shared by every caller for the lifetime of the factory.
    /// </summary>
    [Export(typeof(IGrammarEngineFactory))]
    class GrammarEngineFactory : IGrammarEngineFactory
    {
        private readonly WordGrammarEngine _wordEngine;

        [ImportingConstructor]
        public GrammarEngineFactory(ISystemUtils systemUtils, IConfigSettings config, ILanguageService languageService)
        {
            _wordEngine = new WordGrammarEngine(languageService);
        }

        public IGrammarEngine GetEngine(GrammarEngineType engineType)
        {
            switch (engineType)
            {
                case GrammarEngineType.Word:
                    // The shared engine's host is started when it is not running; a running host
                    // is reused, so checks that already hold this instance are not interrupted.
                    _wordEngine.Start();
                    return _wordEngine;
            }

            // Word is the only handled type, so a new enum value needs its own case here.
            throw new Exception("Unknown grammar engine type");
        }
    }
}
