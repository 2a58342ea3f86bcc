/*
 * Returns a sequence of checkers, not a single one, chosen by a criteria object.
 */
using System.Collections.Generic;
using Soltenor.Spelling.Domain.Criterias;

namespace Soltenor.Spelling.Checks.Checkers.Interfaces
{
    public interface ISpellingCheckerFactory
    {
        IEnumerable<ISpellingChecker> GetCheckers(SpellingCheckerCriteria criteria);

    }
}
