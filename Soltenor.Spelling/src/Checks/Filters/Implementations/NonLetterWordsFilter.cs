/*
 * Drops target words that contain no letter, such as "123" or "--". An empty string also matches,
 * because All is true on an empty sequence.
 */
using System.Collections.Generic;
using System.Linq;

namespace Soltenor.Spelling.Checks.Filters.Implementations
{
    internal class NonLetterWordsFilter : BaseSpellingFilter
    {
        protected override List<string> GetFilteredWords(List<string> sourceWords, List<string> targetWords)
        {
            return targetWords.Where(w => w.All(c => !char.IsLetter(c))).ToList();
        }
    }
}
