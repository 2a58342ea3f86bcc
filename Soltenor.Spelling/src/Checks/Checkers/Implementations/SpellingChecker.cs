/*
 * Adapts an injected engine to the checker contract. Check is passed straight to the engine, and
 * the checker's category is derived from the engine's type.
 */
using Soltenor.Spelling.Checks.Checkers.Interfaces;
using Soltenor.Spelling.Checks.Engines.Interfaces;
using Soltenor.Spelling.Domain;

namespace Soltenor.Spelling.Checks.Checkers.Implementations
{
    internal class SpellingChecker : ISpellingChecker
    {
        private readonly ISpellingEngine _engine;

        public SpellingChecker(ISpellingEngine engine)
        {
            _engine = engine;
        }

        public SpellingCheckerType CheckerType
        {
            get
            {
                // Word and Hunspell map to Mandatory; UserDictionary, Undefined and any other
                // value fall to Optional. This is evaluated on every get, so it follows the
                // engine's current EngineType.
                switch (_engine.EngineType)
                {
                    case SpellingEngineType.Word:
                    case SpellingEngineType.Hunspell:
                        return SpellingCheckerType.Mandatory;

                    default:
                        return SpellingCheckerType.Optional;
                }
            }
        }

        public CheckSpellingResult Check(string word, SpellingOptions options)
        {
            // No checks or fallback here; a null engine or an engine exception reaches the caller.
            return _engine.Check(word, options);
        }
    }
}
