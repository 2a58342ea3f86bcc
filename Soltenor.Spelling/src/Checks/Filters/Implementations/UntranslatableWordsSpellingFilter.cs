/*
 * Drops target words that appear in a given list of untranslatable terms.
 */
using System.Collections.Generic;
using System.Linq;

namespace Soltenor.Spelling.Checks.Filters.Implementations
{
    internal class UntranslatableWordsSpellingFilter : BaseSpellingFilter
    {
        private readonly List<string> _untranslatables;

        public UntranslatableWordsSpellingFilter(List<string> untranslatables)
        {
            // Keeps the caller's list reference, so later changes to that list affect filtering.
            _untranslatables = untranslatables;
        }

        protected override List<string> GetFilteredWords(List<string> sourceWords, List<string> targetWords)
        {
            // List.Contains matches exactly and is case-sensitive, so "Foo" is not removed by an
            // entry "foo".
            return targetWords.Where(_untranslatables.Contains).ToList();
        }
    }
}
