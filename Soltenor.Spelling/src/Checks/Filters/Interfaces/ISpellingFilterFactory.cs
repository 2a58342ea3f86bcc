/*
 * Builds the filters that apply for a given set of spelling options.
 */
using System.Collections.Generic;
using Soltenor.Spelling.Domain;

namespace Soltenor.Spelling.Checks.Filters.Interfaces
{
    public interface ISpellingFilterFactory
    {
        IEnumerable<ISpellingFilter> GetFilters(SpellingOptions options);
    }
}
