/*
 * Drops target words that the IsMixedCase extension flags. The source words are not consulted.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Utilities.Extensions;

namespace Soltenor.Spelling.Checks.Filters.Implementations
{
    internal class MixedCaseWordsSpellingFilter : BaseSpellingFilter
    {
        protected override List<string> GetFilteredWords(List<string> sourceWords, List<string> targetWords)
        {
            return targetWords.Where(x => x.IsMixedCase()).ToList();
        }
    }
}
