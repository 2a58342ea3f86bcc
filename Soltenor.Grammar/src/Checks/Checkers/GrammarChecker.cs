/*
 * Wraps an engine from the engine factory and forwards each check and language query to it
 * unchanged, so callers depend only on IGrammarChecker.
 */
using Soltenor.Grammar.Checks.Engines;
using Soltenor.Grammar.Domain;
using Soltenor.Utilities.Languages;

namespace Soltenor.Grammar.Checks.Checkers
{
    class GrammarChecker : IGrammarChecker
    {
        private readonly IGrammarEngine _engine;

        public GrammarChecker(IGrammarEngine engine)
        {
            _engine = engine;
        }

        public CheckGrammarResult Check(string word, GrammarOptions options)
        {
            return _engine.Check(word, options);
        }

        public bool IsLanguageSupported(Language language)
        {
            return _engine.IsLanguageSupported(language);
        }
    }
}
