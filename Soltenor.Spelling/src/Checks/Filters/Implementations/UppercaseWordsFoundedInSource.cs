/*
 * Drops target words whose characters are all uppercase, but only when the same word appears in
 * the source with matching case.
 */
using System.Collections.Generic;
using System.Linq;

namespace Soltenor.Spelling.Checks.Filters.Implementations
{
    internal class UppercaseWordsFoundedInSource : BaseSpellingFilter
    {
        protected override List<string> GetFilteredWords(List<string> sourceWords, List<string> targetWords)
        {
            return targetWords.Where(x => x.All(char.IsUpper)).Where(sourceWords.Contains).ToList();
        }
    }
}
