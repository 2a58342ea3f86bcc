/*
 * Produces spelling suggestions from a DevExpress dictionary helper, bounded by a timeout and a
 * maximum edit distance and ordered against the original word; any failure yields an empty list.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

using DevExpress.XtraSpellChecker;
using DevExpress.XtraSpellChecker.Parser;

using Soltenor.Spelling.Checks.Services.Interfaces;
using Soltenor.Utilities.Extensions;

namespace Soltenor.Spelling.Checks.Services.Implementations
{
    [Export(typeof(IHunspellSuggestionService))]
    class HunspellSuggestionService : IHunspellSuggestionService
    {
        private const int CalculateSuggestionTimeout = 500;
        private const int LevenshteinDistance = 3;

        public List<string> GetSuggestions(DictionaryHelper helper, string word)
        {
            try
            {
                var suggestion = SuggestionsHelper.CalcSuggestions(word, helper, CalculateSuggestionTimeout, LevenshteinDistance, helper.Culture);
                // When IsCaps holds, a lowercase pass is appended to the same list, so words found
                // by both passes can appear twice.
                if (word.IsCaps())
                {
                    var lowerCaseSuggestions = SuggestionsHelper.CalcSuggestions(word.ToLower(), helper, CalculateSuggestionTimeout, LevenshteinDistance, helper.Culture);
                    suggestion.AddRange(lowerCaseSuggestions);
                }

                // Sorting after merging orders both passes' results together.
                suggestion.Sort(new SuggestionsComparer(word));

                // Keeps distances of at most 3, the same bound given to CalcSuggestions.
                return suggestion.Where(x => x.Distance <= LevenshteinDistance)
                                 .Select(x => x.Suggestion)
                                 .ToList();
            }
            catch
            {
                // Errors during calculation or sorting end as no suggestions rather than
                // propagating.
                return new List<string>();
            }
        }
    }
}
