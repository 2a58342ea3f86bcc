/*
 * Filters operate on a source list and a target list of words.
 */
using System.Collections.Generic;

namespace Soltenor.Spelling.Checks.Filters.Interfaces
{
    public interface ISpellingFilter
    {
        void Apply(List<string> sourceWords, List<string> targetWords);
    }
}
