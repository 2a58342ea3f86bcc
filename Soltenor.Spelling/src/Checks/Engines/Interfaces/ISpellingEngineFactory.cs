/*
 * Returns a sequence of engines selected by the engine type passed in.
 */
using System.Collections.Generic;
using Soltenor.Spelling.Domain;

namespace Soltenor.Spelling.Checks.Engines.Interfaces
{
    public interface ISpellingEngineFactory
    {
         IEnumerable<ISpellingEngine> GetEngines(SpellingEngineType selectiveEngineType);
    }
}
