/*
 * Base for filters that drop words from a target word list: a subclass picks the words to drop,
 * and Apply removes them from the list in place.
 */
using System.Collections.Generic;
using Soltenor.Spelling.Checks.Filters.Interfaces;

namespace Soltenor.Spelling.Checks.Filters.Implementations
{
    internal abstract class BaseSpellingFilter : ISpellingFilter
    {
        public void Apply(List<string> sourceWords, List<string> targetWords)
        {
            foreach (var word in GetFilteredWords(sourceWords, targetWords))
            {
                // Each Remove drops one occurrence. Subclasses return one entry per matching
                // occurrence, so duplicates are all removed, and the loop walks a separate list,
                // not the one being changed.
                targetWords.Remove(word);
            }
        }

        protected abstract List<string> GetFilteredWords(List<string> sourceWords, List<string> targetWords);
    }
}
