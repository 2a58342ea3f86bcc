/*
 * Drops target words that also occur in the source, ignoring case by comparing invariant lowercase
 * forms, so "Paris" matches "paris".
 */
using System.Collections.Generic;
using System.Linq;

namespace Soltenor.Spelling.Checks.Filters.Implementations
{
    internal class WordFoundedInSourceSpellingFilter : BaseSpellingFilter
    {
        protected override List<string> GetFilteredWords(List<string> sourceWords, List<string> targetWords)
        {
            // The source list is lowered again for each target word.
            return targetWords.Where(tw => sourceWords.Select(w => w.ToLowerInvariant()).Contains(tw.ToLowerInvariant())).ToList();
        }
    }
}
