/*
 * Contract for getting the grammar engine that matches a type.
 */
using Soltenor.Grammar.Domain;

namespace Soltenor.Grammar.Checks.Engines
{
    public interface IGrammarEngineFactory
    {
        IGrammarEngine GetEngine(GrammarEngineType engineType);
    }
}
