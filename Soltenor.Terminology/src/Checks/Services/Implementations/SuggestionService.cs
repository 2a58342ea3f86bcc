/*
 * Finds near-miss spellings of an expected word in a translation unit's target text to offer as
 * suggestions. The word is tokenized for the target language and matched in order against the
 * view's target tokens. The allowed distance grows with word length. Zero-distance matches and
 * candidates of implausible length are dropped, and each remaining text is located in the target
 * to get its range. When asked, an all-uppercase occurrence of the word is added.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Views;
using Soltenor.Core.Services;
using Soltenor.Terminology.Checks.Services.Interfaces;
using Soltenor.Terminology.Domain;
using Soltenor.Terminology.Domain.Terms;
using Soltenor.Terminology.Domain.TranslationUnits;
using Soltenor.Utilities.Algorithms.FuzzyMatching;
using Soltenor.Utilities.Texts.Tokenization;

namespace Soltenor.Terminology.Checks.Services.Implementations
{
    [Export(typeof(ISuggestionService))]
    class SuggestionService : ISuggestionService
    {
        private readonly ITokenizationService _tokenizationService;
        private readonly StringCostCalculator _costCalculator;
        /// <summary>
        /// Candidates shorter than three characters are never suggested.
        /// </summary>
        private const int MinimumSuggestionLength = 3;

        [ImportingConstructor]
        public SuggestionService(ITokenizationService tokenizationService)
        {
            _tokenizationService = tokenizationService;
            _costCalculator = new StringCostCalculator();
        }

        public IEnumerable<SuggestionRange> GetSuggestion(TranslationUnitView view, string word, bool includeUpperForms)
        {
            var translation = _tokenizationService.Tokenize(view.TranslationUnit.Languages.Target, word, false).Select(t => t.Text).ToList();
            // Integer division: a 10-character word allows 10/4+1 = 3, and any word under 4
            // characters allows 1.
            var allowedDistance = word.Length / 4 + 1;
            // The length window is exclusive at both ends: for an 8-character word, a candidate
            // must be longer than 4 and shorter than 16. Only the first place each candidate text
            // occurs is kept, and texts not found are dropped. The query is lazy and runs again
            // each time it is enumerated.
            var suggestions = FuzzyMatcher.FindOrderedMatches(view.TargetTokens.ToArray(), translation.ToArray(),
                allowedDistance, view.WordBounds, _costCalculator)
                .Where(match => match.Distance > 0)
                .Select(match => new {match, value = string.Join("", match.Value)})
                .Where(e => e.value.Length >= MinimumSuggestionLength && word.Length / 2 < e.value.Length && e.value.Length < word.Length * 2)
                .Select(e => new {es = e, range = view.TargetView.GetRanges(e.value, true, false, false).FirstOrDefault()})
                .Where(e => e.range != null)
                .Select(e => new SuggestionRange(e.es.value, e.range));

            if (includeUpperForms)
            {
                var upperCaseForm = GetUppercaseForm(view.TargetView, word);
                if (upperCaseForm != null)
                    suggestions = suggestions.Union(new[] { upperCaseForm });
            }

            return suggestions;
        }

        private static SuggestionRange GetUppercaseForm(ISegmentView view, string word)
        {
            var upperCaseWord = word.ToUpper();
            // The search is case-sensitive, so only text written fully in upper case is found, and
            // only its first occurrence is returned.
            var index = view.Text.IndexOf(upperCaseWord, StringComparison.InvariantCulture);
            if (index == -1)
                return null;

            return new SuggestionRange(upperCaseWord, view.GetRange(index, upperCaseWord.Length));
        }

    }
}
