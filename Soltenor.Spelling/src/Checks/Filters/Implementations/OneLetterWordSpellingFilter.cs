/*
 * Drops target words exactly one character long, such as "a" or "7". Empty strings and longer
 * words stay.
 */
using System.Collections.Generic;
using System.Linq;

namespace Soltenor.Spelling.Checks.Filters.Implementations
{
    internal class OneLetterWordSpellingFilter : BaseSpellingFilter
    {
        protected override List<string> GetFilteredWords(List<string> sourceWords, List<string> targetWords)
        {
            return targetWords.Where(x => x.Length == 1).ToList();
        }
    }
}
