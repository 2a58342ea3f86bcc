/*
 * Finds glossary terms in translation units and reports terminology errors. Term views are built
 * from the check settings, and there is an optional reverse set that treats each correct
 * translation and its word forms as a target-language term to look for in target text. For each
 * unit, a view comes from the shared view factory. Its source is searched for forward terms and
 * its target for reverse terms, the ranges found pass through the filters in order, and the
 * checkers turn the filtered view into errors. GetByWord and the three-argument RecheckTu let a
 * changed word form narrow which units and terms are searched again.
 */
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;
using Soltenor.Core.Services;
using Soltenor.Core.Tasks;
using Soltenor.Terminology.Checks.Checkers.Interfaces;
using Soltenor.Terminology.Checks.Filters.Intefaces;
using Soltenor.Terminology.Checks.Services.Interfaces;
using Soltenor.Terminology.Domain.Criterias;
using Soltenor.Terminology.Domain.Terms;
using Soltenor.Terminology.Domain.TranslationUnits;
using Soltenor.Terminology.WordForms.Models;
using Soltenor.Terminology.WordForms.Services.Interfaces;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.Texts.Tokenization;
using System.Collections.Generic;
using System.Linq;

namespace Soltenor.Terminology.Checks
{
    internal sealed class TerminologyCheck : BaseCheck
    {
        private readonly ITranslationUnitViewFactory _translationUnitViewFactory;
        private readonly IWordFormsService _wordFormsService;
        private readonly ILanguageService _languageService;
        private readonly TerminologyCheckCriteria _terminologyCheckCriteria;
        private readonly ITerminologyFilter[] _filters;
        private readonly List<ITerminologyChecker> _checkers;
        private readonly ITokenizedSearchService _tokenizedSearchService;
        private readonly ITokenizationService _tokenizationService;
        /// <summary>
        /// Not readonly: both lists are rebuilt when CheckTranslationUnit runs with recreateTerms
        /// set.
        /// </summary>
        private List<TermView> _termViews;
        private List<TermView> _reverseTermViews;

        public TerminologyCheck(
            ITerminologyCheckerFactory terminologyCheckerFactory,
            ITerminologyFilterFactory terminologyFilterFactory,
            ITranslationUnitViewFactory translationUnitViewFactory,
            TerminologyCheckCriteria terminologyCheckCriteria,
            IWordFormsService wordFormsService,
            ILanguageService languageService,
            ITokenizedSearchService tokenizedSearchService,
            ITokenizationService tokenizationService)
        {
            _translationUnitViewFactory = translationUnitViewFactory;
            _terminologyCheckCriteria = terminologyCheckCriteria;
            _wordFormsService = wordFormsService;
            _languageService = languageService;
            _tokenizedSearchService = tokenizedSearchService;
            _tokenizationService = tokenizationService;

            // Filters and checkers are fetched once for these criteria and reused for every unit;
            // they later run in the order the factories return them.
            _filters = terminologyFilterFactory.GetFilters(_terminologyCheckCriteria).ToArray();
            _checkers = terminologyCheckerFactory.GetCheckers(_terminologyCheckCriteria).ToList();
            _termViews = CreateTermViews();
            _reverseTermViews = CreateReverseTermViews();
        }

        /// <summary>
        /// Wraps each configured term in a TermView that carries the source and target
        /// case-sensitivity flags, in that order.
        /// </summary>
        private List<TermView> CreateTermViews()
        {
            return _terminologyCheckCriteria.Settings.Terms.Value
                .Select(x => new TermView(
                    x,
                    _terminologyCheckCriteria.Settings.SourceSettings.IsCaseSensitive.Value,
                    _terminologyCheckCriteria.Settings.TargetSettings.IsCaseSensitive.Value))
                .ToList();
        }

        private List<TermView> CreateReverseTermViews()
        {
            // When the reverse check is disabled the list is empty, so the reverse search in
            // CheckTranslationUnit finds nothing.
            if (!_terminologyCheckCriteria.Settings.EnableReverseTerminologyCheck.Value)
            {
                return new List<TermView>();
            }

            var termsForReverseCheck = _terminologyCheckCriteria.Settings.Terms.Value;
            // Each non-empty correct translation becomes the source term of a reverse term whose
            // only correct translation is the original source term; for example "house" ->
            // ["Haus"] gives "Haus" -> ["house"].
            var allTerms = termsForReverseCheck
                .SelectMany(t => t.CorrectTranslations
                    .Where(ct => !string.IsNullOrEmpty(ct))
                    .Select(ct => new Core.AppSettings.Models.Term
                    {
                        SourceTerm = ct,
                        CorrectTranslations = new List<string> { t.SourceTerm },
                        SourceLanguageId = t.SourceLanguageId,
                        TargetLanguageId = t.TargetLanguageId,
                        ReferenceGlossary = t.ReferenceGlossary
                    }))
                .ToList();

            // Word forms of the correct translations, looked up for the term's target language,
            // are added as further reverse terms, so "Häuser" -> ["house"] can match as well;
            // empty forms are skipped.
            foreach (var term in termsForReverseCheck)
            {
                var language = _languageService.Get(term.TargetLanguageId, true);
                var correctForms = _wordFormsService.GetForms(term.CorrectTranslations, language)
                    .SelectMany(f => f.CorrectForms)
                    .Where(f => !string.IsNullOrEmpty(f));

                allTerms.AddRange(correctForms.Select(form => new Core.AppSettings.Models.Term
                {
                    SourceTerm = form,
                    CorrectTranslations = new List<string> { term.SourceTerm },
                    SourceLanguageId = term.SourceLanguageId,
                    TargetLanguageId = term.TargetLanguageId
                }));
            }

            // The case flags are passed swapped here, because a reverse term's source text is
            // target-language text.
            return allTerms
                .Select(t => new TermView(t, _terminologyCheckCriteria.Settings.TargetSettings.IsCaseSensitive.Value, _terminologyCheckCriteria.Settings.SourceSettings.IsCaseSensitive.Value))
                .ToList();
        }

        /// <summary>
        /// Units are checked in list order. After each one, progress is reported and cancellation
        /// is checked, so a cancel throws and the errors gathered so far are not returned.
        /// </summary>
        public override IEnumerable<CheckError> CheckUnits(List<ITranslationUnit> units, TaskCriteria criteria)
        {
            var errors = new List<CheckError>();
            foreach (var translationUnit in units)
            {
                var result = CheckTranslationUnit(translationUnit);
                errors.AddRange(result);

                criteria.Progress.Report();
                criteria.CancellationTokenSource.Token.ThrowIfCancellationRequested();
            }

            return errors;
        }

        protected override IEnumerable<CheckError> RecheckTu(ITranslationUnit unit)
        {
            // A new view is requested from the factory before the check, which then gets its view
            // through GetView with the same criteria.
            _translationUnitViewFactory.GetNewView(unit, GetTranslationUnitViewCriteria());
            return CheckTranslationUnit(unit);
        }

        public IEnumerable<ITranslationUnit> GetByWord(WordForm wordForm)
        {
            // The word is lowercased with the invariant culture when target matching is
            // case-insensitive, before it is compared with the normalized translations.
            var wordInCorrectCase = _terminologyCheckCriteria.Settings.TargetSettings.IsCaseSensitive.Value
                ? wordForm.Word
                : wordForm.Word.ToLowerInvariant();

            var suitableUnits = _translationUnitViewFactory.GetAllViews()
                                    .Where(x => x.TranslationUnit.Languages.Target.Id == wordForm.Lcid)
                                    .ToList();

            // First pass: units whose forward term ranges list the word among a term's correct or
            // forbidden translations.
            var unitsWithTerm = GetUnitsContainsTerm(suitableUnits, wordInCorrectCase);

            // Units already found are excluded, so the second pass searches only the rest.
            var withoutTermUnits = suitableUnits.Except(unitsWithTerm).ToList();

            var trueForms = _terminologyCheckCriteria.Settings.TargetSettings.IsCaseSensitive.Value
                ? wordForm.CorrectForms.ToList()
                : wordForm.CorrectForms.Select(w => w.ToLowerInvariant()).ToList();

            var unitsWithForm = GetUnitsContainsWordForms(withoutTermUnits, trueForms);

            // Each view found by either pass yields its translation unit.
            return unitsWithTerm.Union(unitsWithForm).Select(v => v.TranslationUnit);
        }

        private static List<TranslationUnitView> GetUnitsContainsTerm(List<TranslationUnitView> allViews, string term)
        {
            return allViews
                    .Where(v => v.TermRanges.Any(t => t.Term.Normalized.CorrectTranslations.Union(t.Term.Normalized.ForbiddenTranslations).Contains(term)))
                    .ToList();
        }

        private static List<TranslationUnitView> GetUnitsContainsWordForms(List<TranslationUnitView> allViews, List<string> wordForms)
        {
            // In reverse ranges the first correct translation is the target text that was matched,
            // so a unit qualifies when that text is one of the word's correct forms.
            return allViews
                    .Where(v => v.RevertTermRanges.Any(t => wordForms.Contains(t.Term.Normalized.CorrectTranslations.First())))
                    .ToList();
        }

        /// <summary>
        /// recreateTerms rebuilds both term lists from the current settings before this unit is
        /// checked; word limits which forward terms are searched again.
        /// </summary>
        public IEnumerable<CheckError> RecheckTu(ITranslationUnit unit, WordForm word, bool recreateTerms)
        {
            _translationUnitViewFactory.GetNewView(unit, GetTranslationUnitViewCriteria());
            return CheckTranslationUnit(unit, word, recreateTerms);
        }

        /// <summary>
        /// With no word, every forward range on the view is cleared and all forward terms for the
        /// target language are searched. With a word, only the ranges and terms touching it are
        /// replaced, and the rest of the earlier result is kept.
        /// </summary>
        private List<CheckError> CheckTranslationUnit(ITranslationUnit translationUnit, WordForm word = null, bool recreateTerms = false)
        {
            if (recreateTerms)
            {
                _termViews = CreateTermViews();
                _reverseTermViews = CreateReverseTermViews();
            }

            var view = CreateView(translationUnit);

            var sourceText = view.SourceView.Text;
            // Only terms for the unit's target language are searched; when a word is given, only
            // those whose correct or forbidden translations include one of its forms.
            var filteredTermViews = _termViews.Where(v => v.Normalized.TargetLanguageId == translationUnit.Languages.Target.Id)
                .Where(tv => word == null || TermContainsWordForm(tv, word));

            // Ranges copied from the previous view are dropped for the terms searched again below.
            view.TermRanges.RemoveAll(r => word == null || TermContainsWordForm(r.Term, word));

            // The source text is tokenized once, and the tokens are reused for every term's
            // whole-word search.
            var tokens = _tokenizationService.Tokenize(null, sourceText);
            foreach (var termView in filteredTermViews)
            {
                FindSourceRanges(view, termView, tokens);
            }

            // Reverse terms are filtered by target language only, whether or not a word is given.
            var termsApplicableInReverseCheck = _reverseTermViews
                .Where(v => v.Normalized.TargetLanguageId == translationUnit.Languages.Target.Id);

            foreach (var termView in termsApplicableInReverseCheck)
            {
                FindTargetRanges(view, termView);
            }

            // Filters run before the checkers, so the checkers see only the ranges the filters
            // leave on the view.
            FilterRanges(view);
            return CheckView(view);
        }

        private TranslationUnitView CreateView(ITranslationUnit translationUnit)
        {
            var viewCriteria = GetTranslationUnitViewCriteria();

            return _translationUnitViewFactory.GetView(translationUnit, viewCriteria);
        }

        private void FindSourceRanges(TranslationUnitView view, TermView termView, List<TextToken> viewTokens)
        {
            // Whole-word search is forced for short terms: with a threshold of 4, "API" (length 3)
            // is matched by tokens even when WholeWords is off.
            var byWholeWord = _terminologyCheckCriteria.Settings.SourceSettings.WholeWords.Value ||
                             termView.Normalized.SourceTerm.Length < _terminologyCheckCriteria.Settings.SourceSettings.WholeWordsThreshold.Value;

            var termTokens = _tokenizationService.Tokenize(null, termView.Normalized.SourceTerm,false);

            // Token matches give an index and a length, which are mapped back to ranges in the
            // source view; otherwise the term text is searched directly in the source view.
            var ranges = byWholeWord
                ? _tokenizedSearchService.FindText(viewTokens, null, termTokens, null).Select(t => view.SourceView.GetRange(t.Index, t.Length)).ToList()
                : view.SourceView.GetRanges(termView.Normalized.SourceTerm, false, true, true);
            // A term with no match adds no entry, so every TermRanges entry added here has at
            // least one range.
            if (ranges.Any())
            {
                var ranged = new TermRanges
                {
                    Term = termView,
                    Ranges = ranges
                };

                view.TermRanges.Add(ranged);
            }
        }

        private void FindTargetRanges(TranslationUnitView view, TermView termView)
        {
            var targetLanguage = view.TranslationUnit.Languages.Target;

            // Only the WholeWords flag picks the search mode here; the length threshold applies to
            // source searches alone.
            var ranges = _terminologyCheckCriteria.Settings.TargetSettings.WholeWords.Value
                ? _tokenizedSearchService.FindText(view.TargetView.Text, targetLanguage, termView.Normalized.SourceTerm, targetLanguage)
                    .Select(t => view.TargetView.GetRange(t.Index, t.Length))
                    .ToList()
                : view.TargetView.GetRanges(termView.Normalized.SourceTerm, false, true, true);

            if (!ranges.Any())
            {
                return;
            }

            // The reverse term is turned back to its original direction before it is stored. For
            // "Häuser" -> ["house"] the entry becomes "house" -> ["Häuser"]: the single correct
            // translation supplies the original source term, and the matched target text becomes
            // the correct translation.
            var normalized = new TermRanges
            {
                Term = new TermView(new Core.AppSettings.Models.Term
                {
                    SourceTerm = termView.Origin.CorrectTranslations.First(),
                    CorrectTranslations = new List<string> { termView.Origin.SourceTerm },
                    SourceLanguageId = termView.Origin.SourceLanguageId,
                    TargetLanguageId = termView.Origin.TargetLanguageId,
                    ReferenceGlossary = termView.Origin.ReferenceGlossary
                },
                    _terminologyCheckCriteria.Settings.SourceSettings.IsCaseSensitive.Value,
                    _terminologyCheckCriteria.Settings.TargetSettings.IsCaseSensitive.Value),
                Ranges = ranges
            };

            view.RevertTermRanges.Add(normalized);
        }

        /// <summary>
        /// Each filter is applied to the same view in turn, so later filters see what earlier ones
        /// left.
        /// </summary>
        private void FilterRanges(TranslationUnitView view)
        {
            foreach (var filter in _filters)
            {
                filter.Apply(view);
            }
        }

        private List<CheckError> CheckView(TranslationUnitView view)
        {
            // Errors from every checker are concatenated in checker order.
            return _checkers.SelectMany(x => x.Check(view)).ToList();
        }
        private TranslationUnitViewCriteria GetTranslationUnitViewCriteria()
        {
            // A new criteria object is built from the current settings on every call.
            return new TranslationUnitViewCriteria
            {
                SourceByWholeWords = _terminologyCheckCriteria.Settings.SourceSettings.WholeWords.Value,
                TargetByWholeWords = _terminologyCheckCriteria.Settings.TargetSettings.WholeWords.Value,
                IsSourceCaseSensitive = _terminologyCheckCriteria.Settings.SourceSettings.IsCaseSensitive.Value,
                IsTargetCaseSensitive = _terminologyCheckCriteria.Settings.TargetSettings.IsCaseSensitive.Value,
                SourceByWholeWordsThreshold = _terminologyCheckCriteria.Settings.SourceSettings.WholeWordsThreshold.Value,
                TermsShouldBeInSameTags = _terminologyCheckCriteria.Settings.TermShouldBeInSameTags.Value,
            };
        }

        /// <summary>
        /// Returns false for a null word, term or term origin. Forms are compared
        /// case-insensitively with the invariant culture: correct forms against correct
        /// translations and incorrect forms against forbidden ones, skipping null forms. For
        /// example, correct forms ["Haus","Hauses"] match a term whose correct translation is
        /// "haus".
        /// </summary>
        private static bool TermContainsWordForm(TermView termView, WordForm word)
        {
            if (termView?.Origin == null || word == null)
            {
                return false;
            }
            var wordText = word.Word;

            var correctForms = word.CorrectForms;
            var incorrectForms = word.IncorrectForms;

            var inCorrectTranslation = correctForms != null && termView.Origin.CorrectTranslations != null
                && termView.Origin.CorrectTranslations.Any(cv => correctForms.Any(cf => cf != null && cf.Equals(cv, System.StringComparison.InvariantCultureIgnoreCase)));

            var inForbiddenTranslation = incorrectForms != null && termView.Origin.ForbiddenTranslations != null
                && termView.Origin.ForbiddenTranslations.Any(fv => incorrectForms.Any(inf => inf != null && inf.Equals(fv, System.StringComparison.InvariantCultureIgnoreCase)));

            return inCorrectTranslation || inForbiddenTranslation;
        }
    }
}
