/*
 * Contract for picking a checker from an engine type and a check's criteria.
 */
using Soltenor.Core.Checking.Criterias;
using Soltenor.Grammar.Checks.Engines;
using Soltenor.Grammar.Domain;

namespace Soltenor.Grammar.Checks.Checkers
{
    public interface IGrammarCheckersFactory
    {
        IGrammarChecker CreateChecker(GrammarEngineType engineType, CheckCriteria criteria);
    }
}
