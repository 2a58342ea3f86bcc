/*
 * Drops any target word containing at least one decimal digit, such as "mp3" or "2nd".
 */
using System.Collections.Generic;
using System.Linq;

namespace Soltenor.Spelling.Checks.Filters.Implementations
{
    internal class WordWithDigitsSpellingFilter : BaseSpellingFilter
    {
        protected override List<string> GetFilteredWords(List<string> sourceWords, List<string> targetWords)
        {
            return targetWords.Where(x => x.Any(char.IsDigit)).ToList();
        }
    }
}
