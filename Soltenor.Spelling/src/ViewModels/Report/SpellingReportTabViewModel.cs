/*
 * Runs the spelling tab of the report, building on the generic errors-tab base with
 * spelling-specific commands. When the selected error changes, it asks the suggestion service for
 * suggestions for the misspelled word in the segment's target language and takes their default as
 * the current suggestion. The fix commands turn that suggestion into ReplaceTextFixer instances,
 * either for the selected error alone or for every editable error with the same word and target
 * language. Adding a word writes it to the target language's user dictionary and announces the
 * change on the event bus.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Parts.Interfaces;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Messaging;
using Soltenor.Core.Prism.Commands;
using Soltenor.Core.Segments.Fixers;
using Soltenor.Presentation.CustomControls;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Report.ViewModels;
using Soltenor.Presentation.Reports.Builders.Managers.Interfaces;
using Soltenor.Spelling.Resources;
using Soltenor.Presentation.UI.Services.Interfaces;
using Soltenor.Spelling.Checks.Helpers.Interfaces;
using Soltenor.Spelling.Domain;
using Soltenor.Spelling.Infrastructure.Services.Interfaces;
using Soltenor.Spelling.Infrastructure.UI.Interfaces;

namespace Soltenor.Spelling.ViewModels.Report
{
    [Export]
    public class SpellingReportTabViewModel : ErrorsTabViewModel<SpellingError>
    {
        private readonly ISpellingWindowService _spellingWindowService;
        private readonly IDictionaryHelperFactory _dictionaryHelperFactory;
        private readonly ISpellingSuggestionService _spellingSuggestionService;
        private readonly SpellingPart _spellingPart;
        private string _currentSuggestion;
        private SuggestionsViewModel _suggestions;

        public override string HeaderInfo => ReportContent.ReportTabHeader;

        public override string ReportGrid => ReportContent.SpellingReportGrid;

        public string NoItemsText
        {
            get
            {
                // When the part exists but reports no supported languages, the empty-list text
                // explains that no dictionary is available rather than claiming there are no
                // errors.
                if (_spellingPart is object && !_spellingPart.HasSupportedLanguages)
                {
                    return ReportContent.NoDictionaryAvailableInformerText;
                }

                return ReportContent.NoSpellingErrorsInformerText;
            }
        }

        public string CurrentSuggestion
        {
            get => _currentSuggestion;
            set => SetProperty(ref _currentSuggestion, value);
        }

        public SuggestionsViewModel Suggestions
        {
            get => _suggestions;
            private set => SetProperty(ref _suggestions, value);
        }

        public ICommand AddWordToUserDictionaryCommand { get; private set; }

        public ICommand OpenUserDictionaryCommand { get; private set; }

        public ICommand FixErrorCommand { get; private set; }

        public ICommand FixGroupErrorsCommand { get; private set; }

        [ImportingConstructor]
        public SpellingReportTabViewModel(
            SpellingPart part,
            IErrorStorage errorStorage,
            IClipboardService clipboardService,
            IWindowViewService windowViewService,
            IReportManager reportManager,
            ISpellingWindowService spellingWindowService,
            IEventBus eventBus,
            IDictionaryHelperFactory dictionaryHelperFactory,
            ISpellingSuggestionService spellingSuggestionService,
            ISegmentViewSettings segmentViewSettings)
            : base(part, errorStorage, clipboardService, windowViewService, reportManager, segmentViewSettings, eventBus)
        {
            _spellingPart = part;
            _spellingWindowService = spellingWindowService;
            _dictionaryHelperFactory = dictionaryHelperFactory;
            _spellingSuggestionService = spellingSuggestionService;
            // Empties the suggestion service's cache before any selection asks it for suggestions.
            _spellingSuggestionService.ClearCache();
            InitializeCommands();
        }

        private void InitializeCommands()
        {
            // The conditions nest: opening the dictionary needs only a selection, adding a word
            // also needs a non-empty internal wrong word, and both fix commands further need an
            // editable error and a non-empty current suggestion.
            Func<bool> isItemNotNull = () => SelectedError is object;
            Func<bool> wrongWordIsNotEmpty = () => isItemNotNull() && !string.IsNullOrEmpty(SelectedError.WrongWordInternal);
            Func<bool> applySuggestionCondition = () => wrongWordIsNotEmpty() && SelectedError.IsEditable && !string.IsNullOrEmpty(CurrentSuggestion);

            FixErrorCommand = new RelayCommand(FixError, applySuggestionCondition);
            FixGroupErrorsCommand = new RelayCommand(FixGroupErrors, applySuggestionCondition);

            AddWordToUserDictionaryCommand = new RelayCommand(AddWordToDictionary, wrongWordIsNotEmpty);

            OpenUserDictionaryCommand = new RelayCommand(OpenDictionary, isItemNotNull);
        }

        protected override void OnSelectedErrorChanged()
        {
            // The error's own GetSuggestions method is handed to the service along with the word
            // and language; with no selection, both Suggestions and CurrentSuggestion fall back to
            // null.
            Suggestions = SelectedError is object ? _spellingSuggestionService.Get(SelectedError.WrongWordInternal, SelectedError.Tu.Languages.Target, SelectedError.GetSuggestions) : null;
            CurrentSuggestion = SelectedError is object && Suggestions is object ? Suggestions.Default : null;

            // The base handler runs last, once Suggestions and CurrentSuggestion already match the
            // new selection.
            base.OnSelectedErrorChanged();
        }

        protected override void GenerateReport()
        {
            // Both report methods build the same arguments from the current tag mode and differ
            // only in the manager call, one report here versus one per language below.
            var arguments = new ReportArguments(ReportType.Spelling, _segmentViewSettings.TagMode);
            _reportManager.CreateReport(arguments);
        }

        protected override List<KeyValuePair<string, string>> GetAdditionCopyInfo()
        {
            return new List<KeyValuePair<string, string>>
            {
                new(Soltenor.Presentation.Resources.ReportContent.Description, SelectedError.Kind.Message),
                new(ReportContent.MisspelledWordColumnTitle, SelectedError.WrongWord),
            };
        }

        protected override bool CanCreateReport()
        {
            return _reportManager.CanCreateReport(ReportType.Spelling);
        }

        protected override List<SpellingError> GetIgnoredGroupErrors()
        {
            // With no selection, the ignored group is empty.
            if (SelectedError is null)
            {
                return new List<SpellingError>();
            }

            var wrongWord = SelectedError.WrongWord;

            // Matches on the visible WrongWord with exact, case-sensitive equality, so "Teh" and
            // "teh" form separate groups here, unlike FixGroupErrors, which compares
            // WrongWordInternal ignoring case.
            return Errors.Where(e => e.WrongWord.Equals(wrongWord)).ToList();
        }

        protected override void GenerateReportByLanguages()
        {
            var arguments = new ReportArguments(ReportType.Spelling, _segmentViewSettings.TagMode);
            _reportManager.CreateReportByLanguages(arguments);
        }

        private void OpenDictionary()
        {
            // Relies on the command guard for a non-null selection.
            var dictionaryEditorView = _spellingWindowService.GetUserDictionaryEditorView(SelectedError.Tu.Languages.Target);
            dictionaryEditorView.Show();
        }

        private void AddWordToDictionary()
        {
            var userDictionaryHelper = _dictionaryHelperFactory.GetUserDictionaryHelper(SelectedError.Tu.Languages.Target);
            userDictionaryHelper.AddWord(SelectedError.WrongWordInternal);

            // The message carries the lower-cased word and IsNew set to true, so subscribers learn
            // that a word was added for this language.
            var message = new UserDictionaryChangedMessage(SelectedError.WrongWordInternal.ToLower(), SelectedError.Tu.Languages.Target)
            {
                IsNew = true
            };

            _eventBus.Publish(message);
        }

        private void FixGroupErrors()
        {
            // Example: with "recieve" selected, an editable "Recieve" in the same target language
            // is included, while the same word in another target language or in a read-only
            // segment is skipped.
            var errors = Errors.Where(x => x.Tu.Languages.Target.Equals(SelectedError.Tu.Languages.Target)
                                            && x.WrongWordInternal.Equals(SelectedError.WrongWordInternal, StringComparison.InvariantCultureIgnoreCase)
                                            && x.IsEditable).ToList();

            ApplySuggestion(errors, CurrentSuggestion);
        }

        private void FixError()
        {
            // Wraps the selection in a one-element list so single and group fixes share
            // ApplySuggestion.
            ApplySuggestion(new List<SpellingError> { SelectedError }, CurrentSuggestion);
        }

        private void ApplySuggestion(List<SpellingError> errors, string suggestionWord)
        {
            // Every fixer is built before any is applied, so each one captures its segment's
            // highlights before any text is replaced.
            var fixers = new List<ReplaceTextFixer>();
            foreach (var error in errors)
            {
                // The suggestion is prepared against each error's own internal wrong word rather
                // than reused verbatim.
                var suggestion = SuggestionsViewModel.PrepareSuggestion(error.WrongWordInternal, suggestionWord);
                // SetDefault is called on every pass, so the suggestion prepared for the last
                // error becomes the default.
                Suggestions?.SetDefault(suggestion);
                var fixer = new ReplaceTextFixer(error.Tu.Target, error.Target.Highlights, suggestion);
                fixers.Add(fixer);
            }

            fixers.ForEach(f => f.Fix());
        }
    }
}
