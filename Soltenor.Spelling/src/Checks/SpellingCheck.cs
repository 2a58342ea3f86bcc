using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Views;
using Soltenor.Core.Services;
using Soltenor.Spelling.Checks.Checkers.Interfaces;
using Soltenor.Spelling.Checks.Filters.Interfaces;
using Soltenor.Spelling.Domain;
using Soltenor.Utilities.Texts.Tokenization;

namespace Soltenor.Spelling.Checks
{
    /// <summary>
    /// Represents a check for spelling
    /// </summary>
    internal class SpellingCheck : BaseCheck
    {
        private readonly ITokenizationService _tokenizationService;
        private readonly List<ISpellingFilter> _filters;
        private readonly List<ISpellingChecker> _checkers;
        private readonly SpellingOptions _options;
        private Dictionary<string, List<ITranslationUnit>> _cache;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of <see cref="SpellingCheck"/> class
        /// </summary>
        /// <param name="tokenizationService">The service for tokenization of <see cref="Segment"/>s</param>
        /// <param name="filters">The collection of filters will be applied</param>
        /// <param name="checkers">The collection of checkers will be used</param>
        public SpellingCheck(ITokenizationService tokenizationService, List<ISpellingFilter> filters, List<ISpellingChecker> checkers, SpellingOptions options)
        {
            _filters = filters;
            _checkers = checkers;
            _options = options;
            _tokenizationService = tokenizationService;
            _cache = new Dictionary<string, List<ITranslationUnit>>();
        }

        #endregion 

        /// <summary>
        /// A recheck takes the same path as the first check, so the unit is added to the word cache
        /// again.
        /// </summary>
        protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
        {
            return CheckTranslationUnit(unit);
        }

        /// <summary>
        /// Cache keys are lowercased and trimmed, and the lookup is case-sensitive, so the word
        /// must be passed in that form. An unknown word gives an empty sequence. A known word gives
        /// the stored list itself.
        /// </summary>
        public IEnumerable<ITranslationUnit> GetTransaltionUnitsByWord(string word)
        {
            if (!_cache.ContainsKey(word))
                return Enumerable.Empty<ITranslationUnit>();
            return _cache[word] as IEnumerable<ITranslationUnit>;        
        }

        /// <summary>
        /// Checks <see cref="ITranslationUnit"/> for misspelled words
        /// </summary>
        /// <param name="tu"><see cref="ITranslationUnit"/> which will be checked</param>
        /// <returns>Collection of founded errors</returns>
        private IEnumerable<CheckError> CheckTranslationUnit(ITranslationUnit tu)
        {
            // Getting text in source and target languages
            var sourceView = tu.Source.Views.GetView(ViewType.XmlEncode, tu.Languages.Source.Culture, true);
            // Token Index and Length are offsets into this view's text. CheckWords maps them back
            // with a view built from the same arguments.
            var targetView = tu.Target.Views.GetView(ViewType.XmlEncode, tu.Languages.Target.Culture, true);

            // Tokenizing source text
            var sourceWordsList = _tokenizationService.Tokenize(tu.Languages.Source, sourceView.Text)
                .Select(t => t.Text)
                .ToList();
            // The tokens are kept because the filters only work on strings. The tokens are needed
            // later for positions.
            var targetTokens = _tokenizationService.Tokenize(tu.Languages.Target, targetView.Text);
            var targetWords = targetTokens.Select(t => t.Text).ToList();
            // Filter target words
            FilterWords(sourceWordsList, targetWords); 

            // The cache is filled eagerly after filtering and before spell checking. So it indexes
            // every unfiltered word, correct or not. This method has no yield, so this runs when
            // it is called, while CheckWords only runs when its result is enumerated.
            FillCache(targetWords, tu);

            // Selecting words which was not filtered from translation text
            var targetWordsList = targetTokens.Where(t => targetWords.Contains(t.Text)).ToList();
            return CheckWords(tu, targetWordsList);
        }

        private void FillCache(IEnumerable<string> words, ITranslationUnit translationUnit)
        {
            if (words == null)
                return;
            // Null and empty words are skipped before trimming. A whitespace-only word is
            // therefore stored under an empty key. Lowercasing uses the current culture.
            foreach (var w in words.Where(x => !string.IsNullOrEmpty(x)).Select(x => x.ToLower().Trim()))
            {
                if (!_cache.ContainsKey(w))
                {
                    // If adding the key throws, the failure is logged and this occurrence is not
                    // recorded.
                    try
                    {
                        _cache.Add(w, new List<ITranslationUnit>());
                    }
                    catch (System.Exception ex)
                    {
                        Soltenor.Utilities.Logs.CrashFileLogger.Log(ex, "SpellingCheck.Cache.Add: " + w);
                        continue;
                    }
                }
                    
                // One entry is added per occurrence. A unit appears once for each time the word
                // occurs in it, and again on every recheck.
                _cache[w].Add(translationUnit);
            }
        }

        /// <summary>
        /// Applies all added filters
        /// </summary>
        /// <param name="sourceWords">Source <see cref="ITranslationUnit"/> which will be filtered</param>
        /// <param name="targetWords"><see cref="ITranslationUnit"/> which will be filtered</param>
        private void FilterWords(List<string> sourceWords, List<string> targetWords)
        {
            // Filters run in list order and change both lists in place. Each filter sees the lists
            // as the previous one left them.
            foreach (var filter in _filters)
            {
                filter.Apply(sourceWords, targetWords);
            }
        }

        /// <summary>
        /// Checks <see cref="ITranslationUnit"/> for misspelled words
        /// </summary>
        /// <param name="tu">Translation unit which will be checked</param>
        /// <param name="targetTokens"><see cref="TextToken"/> which were created from words by tokenizer</param>
        /// <returns>Collection of founded errors</returns>
        private IEnumerable<CheckError> CheckWords(ITranslationUnit tu, List<TextToken> targetTokens)
        {
            var targetView = tu.Target.Views.GetView(ViewType.XmlEncode, tu.Languages.Target.Culture, true);
            // Grouping is ordinal and case-insensitive, so "Word" and "word" are checked once. The
            // key is the first occurrence's text.
            var tokenWordPairsGroup = targetTokens.Select(t => new { Token = t, Word = t.Text.Trim() })
                .Where(x => !string.IsNullOrEmpty(x.Word))
                .GroupBy(x => x.Word, System.StringComparer.OrdinalIgnoreCase);
            foreach (var grp in tokenWordPairsGroup)
            {
                // TakeWhile stops at the first checker that accepts the word, so later checkers
                // are not called. The count equals the checker count only when none accepts. With
                // no checkers at all, every word counts as misspelled.
                var word = grp.Key;
                // Getting check's checkers which unable to check word
                var wrongCheckersResults = _checkers
                    .Select(x => x.Check(word, _options))
                    .TakeWhile(x => !x.IsCorrect)
                    .ToList();

                // If all checkers unable to check word - this word is missspelled
                if (wrongCheckersResults.Count == _checkers.Count)
                {
                    // One range per occurrence, so a single error covers every place the word
                    // appears.
                    var ranges = grp.Select(x => targetView.GetRange(x.Token.Index, x.Token.Length)).ToList();
                    // Combining all suggestions which was found by checkers
                    var suggestionsFunc = wrongCheckersResults.Aggregate(() => new List<string>(), (x, y) => () => y.GetSuggestions().Union(x()).ToList());

                    // The suggestions are computed only when the function is invoked, and again on
                    // each call. Union puts the last checker's suggestions first and drops
                    // duplicates. Example: A gives [x, y], B gives [y, z], and the result is [y,
                    // z, x].
                    yield return CheckErrorFactory.CreateSpelling(tu, ranges, word, suggestionsFunc);
                }
            }
        }
    }
}
