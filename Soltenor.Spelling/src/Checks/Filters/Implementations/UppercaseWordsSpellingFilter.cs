/*
 * Drops target words whose every character is uppercase, so "NASA" goes but "A1" and "NASA's"
 * stay.
 */
using System.Collections.Generic;
using System.Linq;

namespace Soltenor.Spelling.Checks.Filters.Implementations
{
    internal class UppercaseWordsSpellingFilter : BaseSpellingFilter
    {
        protected override List<string> GetFilteredWords(List<string> sourceWords, List<string> targetWords)
        {
            return targetWords.Where(x => x.All(char.IsUpper)).ToList();
        }
    }
}
