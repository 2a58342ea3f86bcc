/*
 * Checks one translation unit for terminology problems in two directions. Target-side misses are
 * source terms whose correct translations are missing, or occur too few times, in the target.
 * Source-side misses are entries of the view's reverted term ranges whose source term does not
 * occur in the source. For a target miss, the checker searches the target for every normalized
 * variation of the correct translations and picks the error kind from the hit count. It then asks
 * the suggestion service for near matches, excluding strings that are already acceptable or known
 * to be wrong. The two settings are read once in the constructor; both result sets are lazy
 * iterators joined with Union.
 */
using System.Linq;
using System.Collections.Generic;

using Soltenor.Utilities;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Languages;

using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;
using Soltenor.Core.Services;
using Soltenor.Core.AppSettings.Models;

using Soltenor.Terminology.Domain.Terms;
using Soltenor.Terminology.Domain;
using Soltenor.Terminology.Checks.Services.Interfaces;
using Soltenor.Terminology.Domain.TranslationUnits;
using Soltenor.Terminology.Domain.Criterias;
using Soltenor.Terminology.WordForms.Services.Interfaces;
using Soltenor.Terminology.Checks.Checkers.Interfaces;
using Soltenor.Core.AppSettings.SpecificSettings.Terminologies;

namespace Soltenor.Terminology.Checks.Checkers.Implementations.Correct
{
    internal class CorrectTerminologyChecker : BaseTerminologyChecker
    {
        private readonly ISuggestionService _suggestionService;

        private readonly bool _isMatchAllSourceTerms;
        private readonly bool _targetByWholeWords;

        public CorrectTerminologyChecker(
            IWordFormsService wordFormsService,
            IWordFinder wordFinder,
            ITokenizedSearchService tokenizedSearchService,
            ISuggestionService suggestionService,
            TerminologyCheckCriteria criteria)
            : base(wordFormsService,
                  wordFinder,
                  tokenizedSearchService,
                  criteria)
        {
            _suggestionService = suggestionService;

            // When true, the target needs at least as many hits as the term has source
            // occurrences, not just one.
            _isMatchAllSourceTerms = criteria.Settings.CorrectTermsCheckMatchAllSourceTerms.Value;
            _targetByWholeWords = criteria.Settings.TargetSettings.WholeWords.Value;
        }

        public override IEnumerable<CheckError> Check(TranslationUnitView view)
        {
            var foundMissingTargetTerms = FindMissingTargetTerminology(view);
            var foundMissingSourceTerms = FindMissingSourceTerminology(view);

            // Union drops duplicate errors by CheckError equality, and nothing runs until the
            // caller enumerates the result.
            return foundMissingTargetTerms.Union(foundMissingSourceTerms);
        }

        private IEnumerable<CheckError> FindMissingTargetTerminology(TranslationUnitView view)
        {
            // Only terms whose original entry has at least one correct translation are checked;
            // all others yield nothing.
            foreach (var term in view.TermRanges
                .Where(t => t.Term.Origin.CorrectTranslations.Any()))
            {
                Language viewLang = view.TranslationUnit.Languages.Target;

                List<SegmentRange> foundRanges = new List<SegmentRange>();

                // The list is materialized because it is used twice: for searching, and as the
                // base of the words excluded from suggestions.
                var wordVariations = _wordFormsService.GetNormalizedVariations(
                    term.Term.Normalized.CorrectTranslations, viewLang, _isTargetCaseSensitive).ToList();

                foreach (var wordVariation in wordVariations)
                {
                    // With whole words on, tokenized search is used so that variations do not
                    // match inside longer words; otherwise plain range search is used.
                    List<SegmentRange> varRanges = _criteria.Settings.TargetSettings.WholeWords.Value
                    ? _tokenizedSearchService.FindText(view.TargetView, wordVariation, true)
                    : view.TargetView.GetRanges(wordVariation, false, true, true);

                    // Hits from every variation are pooled without merging, so the count is the
                    // total across variations.
                    foundRanges.AddRange(varRanges);
                }

                // Example: the term occurs 3 times in the source and 2 hits are found. With
                // match-all that is an error (2 < 3); without it, 1 hit is enough.
                int minCorrectTranslations = _isMatchAllSourceTerms ? term.Ranges.Count : 1;

                if (foundRanges.Count < minCorrectTranslations)
                {
                    // The kind is taken before suggestion ranges are appended. Zero real hits
                    // gives CorrectTranslationNotFound even when suggestions exist.
                    CheckErrorKind kind = GetKind(foundRanges);
                    var suggestions = GetSuggestions(view, term.Term.Normalized, wordVariations).ToList();

                    // Suggestion ranges are added for highlighting, one per distinct suggested
                    // text; for duplicate texts the first range is kept.
                    foundRanges.AddRange(suggestions
                        .Select(x => x.SuggestionRange)
                        .DistinctBy(x => x.Value)
                        .Select(x => x.Range));

                    // Suggestions are sorted by start position, so this is the earliest one in the
                    // target.
                    var firstSuggestion = suggestions.FirstOrDefault();

                    var suggestTranslation = firstSuggestion != null
                        ? new WordFormSuggestion(firstSuggestion.Word, firstSuggestion.SuggestionRange.Value)
                        : WordFormSuggestion.NoSuggestion;

                    yield return CheckErrorFactory.CreateTerminology(kind, view.TranslationUnit, term.Ranges, foundRanges, term.Term.Origin, suggestTranslation);
                }
            }
        }

        private IEnumerable<CheckError> FindMissingSourceTerminology(TranslationUnitView view)
        {
            foreach (var crt in view.RevertTermRanges)
            {
                string word = crt.Term.Normalized.SourceTerm;
                // Lowercasing here uses the current culture.
                string w = _isSourceCaseSensitive ? word : word.ToLower();

                // Short terms are forced to whole-word search. For example, if the threshold were
                // 4, a 2-letter term would not match inside longer words.
                var anyRanges = (_criteria.Settings.SourceSettings.WholeWords.Value
                    || w.Length < _criteria.Settings.SourceSettings.WholeWordsThreshold.Value)
                    ? _tokenizedSearchService.FindText(view.SourceView, w, true)
                    : view.SourceView.GetRanges(w, false, true, true);

                if (!anyRanges.Any())
                {
                    // This error carries an empty source range list and passes the term's own
                    // ranges as the second list.
                    yield return CheckErrorFactory.CreateTerminology(
                        ErrorKind.Terminology.NoTerminologyInSource,
                        view.TranslationUnit,
                        new List<SegmentRange>(),
                        crt.Ranges,
                        crt.Term.Origin,
                        WordFormSuggestion.NoSuggestion);
                }
            }
        }

        private IEnumerable<SuggestionResult> GetSuggestions(TranslationUnitView view, Term term, IEnumerable<string> basicWordVariations)
        {
            // Suggestions are produced only when target whole-word matching is on and the source
            // term starts and ends with a letter or digit.
            if (!(_targetByWholeWords && BoundsAreLettersOrDigits(term.SourceTerm)))
                return Enumerable.Empty<SuggestionResult>();

            List<string> notSuggestedVariations = GetNotSuggestionWords(term, view.TranslationUnit.Languages.Target, basicWordVariations);

            // Each non-empty correct translation is sent to the suggestion service, and every hit
            // is paired with the translation that produced it. Hits whose text is excluded are
            // dropped, and the rest are ordered by the start of their first subrange.
            return term.CorrectTranslations
                .Where(t => !string.IsNullOrEmpty(t))
                .SelectMany(t => _suggestionService.GetSuggestion(view, t, _isTargetCaseSensitive), (t, sr) => new { t, sr })
                .Where(e => !notSuggestedVariations.Contains(e.sr.Value))
                .OrderBy(e => e.sr.Range.Ranges[0].Start)
                .Select(e => new SuggestionResult() { SuggestionRange = e.sr, Word = e.t });
        }

        /// <summary>
        /// The excluded words are the given variations, the normalized forbidden translations, and
        /// the incorrect forms stored for the correct translations.
        /// </summary>
        private List<string> GetNotSuggestionWords(Term term, Language language, IEnumerable<string> basicNotSuggestionWords)
        {
            var notSuggested = basicNotSuggestionWords.ToList();

            var forbiddenVariations = _wordFormsService.GetNormalizedVariations(
                term.ForbiddenTranslations, language, _isTargetCaseSensitive);

            notSuggested.AddRange(forbiddenVariations);

            var incorrectForms = _wordFormsService.GetForms(term.CorrectTranslations, language)
                .SelectMany(x => x.IncorrectForms);

            notSuggested.AddRange(incorrectForms);

            return notSuggested;
        }

        /// <summary>
        /// Example: "x-ray" gives true; "-x" and the empty string give false.
        /// </summary>
        private static bool BoundsAreLettersOrDigits(string s) =>
            s.Length != 0 && char.IsLetterOrDigit(s[0]) && char.IsLetterOrDigit(s[s.Length - 1]);

        private static CheckErrorKind GetKind(System.Collections.ICollection ranges) =>
            ranges.Count == 0
                ? Core.Checking.Errors.ErrorKind.Terminology.CorrectTranslationNotFound
                : Core.Checking.Errors.ErrorKind.Terminology.NotEnoughCorrectTranslations;
    }
}
