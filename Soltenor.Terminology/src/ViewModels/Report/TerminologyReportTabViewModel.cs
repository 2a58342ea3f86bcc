/*
 * Backs the terminology tab of an error report. For the selected terminology error it lists the
 * word forms of the term's correct and forbidden translations, and it lets the user add the
 * error's suggestion as a correct or incorrect form. Changing the selection rebuilds
 * TerminologyWords from the word-forms service and wires each item's FormChanged to
 * UpdateWordForm. Every save publishes a WordFormChangedMessage tagged with this instance, and the
 * constructor's subscription reloads only for messages sent by others. Item handlers are detached
 * before each rebuild and on dispose, and the tab also reports when the storage in use differs
 * from the configured word-forms file.
 */
namespace Soltenor.Terminology.ViewModels.Report
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows.Input;
    using Soltenor.Core.AppSettings.Interfaces;
    using Soltenor.Core.AppSettings.SpecificSettings.Terminologies;
    using Soltenor.Core.Checking.Errors;
    using Soltenor.Core.Checking.Services;
    using Soltenor.Core.Messaging;
    using Soltenor.Core.Prism.Commands;
    using Soltenor.Presentation.CustomControls;
    using Soltenor.Presentation.Domain.Reports;
    using Soltenor.Presentation.Reports.Builders.Managers.Interfaces;
    using Soltenor.Presentation.Report.ViewModels;
    using Soltenor.Presentation.UI.Services.Interfaces;
    using Soltenor.Terminology.UIInfrastructure.Interfaces;
    using Soltenor.Terminology.ViewModels.Settings;
    using Soltenor.Terminology.WordForms;
    using Soltenor.Terminology.WordForms.Models;
    using Soltenor.Terminology.WordForms.Services.Interfaces;
    using Soltenor.Utilities.Extensions;
    using Soltenor.Utilities.Languages;
    
    using System.IO;
    
    [Export]
    public class TerminologyReportTabViewModel : ErrorsTabViewModel<TerminologyError>
    {
        #region fields
        private readonly IWordFormsService _wordFormsService;
        private readonly IWindowService _terminologyWindowService;
        private readonly IAppSettingsService _settingsService;
    
        /// <summary>
        /// Replaced as a whole on each load; every item in it carries a FormChanged subscription
        /// that this class must remove before dropping the item.
        /// </summary>
        private ObservableCollection<WordFormViewModel> _terminologyWords;
        #endregion
    
        #region properties
        public override string HeaderInfo => Presentation.Resources.ReportContent.TerminologyReportTabHeader;
        public override string ReportGrid => Presentation.Resources.ReportContent.TerminologyReportGrid;
    
        public ObservableCollection<WordFormViewModel> TerminologyWords
        {
            get => _terminologyWords;
            set => SetProperty(ref _terminologyWords, value);
        }
    
        /// <summary>
        /// Computed with no setter, so OnSelectedErrorChanged raises its change notification by
        /// hand.
        /// </summary>
        public bool IsTermPanelEnabled => SelectedError != null && !SelectedError.Kind.Equals(ErrorKind.Terminology.NoTerminologyInSource);

        public string WordFormsStoragePath => _wordFormsService.GetCurrentStorage()?.StoragePath;

        // True when a word-forms file is configured but the storage in use is a different file
        public bool IsWordFormsFallback
        {
            get
            {
                // Only file names are compared, case-insensitively, and directories are ignored:
                // configured "C:\a\Forms.xml" against used "D:\b\forms.XML" is not a fallback. An
                // empty configured path never counts as a fallback.
                var used = _wordFormsService.GetCurrentStorage()?.StoragePath;
                var configured = _settingsService.Settings.Terminology.WordFormsPath.Value;
                var configuredFile = string.IsNullOrEmpty(configured) ? null : Path.GetFileName(configured);
                var usedFile = string.IsNullOrEmpty(used) ? null : Path.GetFileName(used);
                return !string.IsNullOrEmpty(configuredFile) && !string.Equals(configuredFile, usedFile, StringComparison.OrdinalIgnoreCase);
            }
        }

        // Tooltip explaining the fallback, differs when the configured file exists
        public string WordFormsFallbackTooltip
        {
            get
            {
                var configured = _settingsService.Settings.Terminology.WordFormsPath.Value;
                var configuredName = string.IsNullOrEmpty(configured) ? string.Empty : Path.GetFileName(configured);
                // A configured file found on disk selects WordFormsFallbackTooltipEmpty, otherwise
                // WordFormsFallbackTooltip; both get only the file name, not the full path.
                return ConfiguredWordFormsFileExists(configured)
                    ? string.Format(Resources.WordForms.WordFormsFallbackTooltipEmpty, configuredName)
                    : string.Format(Resources.WordForms.WordFormsFallbackTooltip, configuredName);
            }
        }

        private bool ConfiguredWordFormsFileExists(string configured)
        {
            if (string.IsNullOrEmpty(configured)) return false;
            try
            {
                var resolved = configured;
                // A relative configured path is resolved against the folder of the storage in use,
                // so storage "C:\data\forms.db" with configured "custom.db" checks
                // "C:\data\custom.db"; with no current storage the file is treated as absent.
                if (!Path.IsPathRooted(resolved))
                {
                    var storagePath = _wordFormsService.GetCurrentStorage()?.StoragePath;
                    var directory = string.IsNullOrEmpty(storagePath) ? null : Path.GetDirectoryName(storagePath);
                    if (string.IsNullOrEmpty(directory)) return false;
                    resolved = Path.Combine(directory, configured);
                }
                return File.Exists(resolved);
            }
            catch
            {
                // Any exception from path handling or File.Exists is reported as a missing file
                // rather than thrown to the binding.
                return false;
            }
        }
    
        public ICommand AddWordFormCommand { get; private set; }
        public ICommand AddIncorrectWordFormCommand { get; private set; }
        public ICommand OpenWordFormsEditorCommand { get; private set; }
        #endregion
    
        [ImportingConstructor]
        public TerminologyReportTabViewModel(TerminologyPart part,
            IErrorStorage errorStorage,
            IClipboardService clipboardService,
            IWindowViewService windowViewService,
            IReportManager reportManager,
            IWordFormsService wordFormsService,
            IWindowService terminologyWindowService,
            IAppSettingsService settingsService, 
            IEventBus eventBus,
            ISegmentViewSettings segmentViewSettings) 
            : base(part, errorStorage, clipboardService, windowViewService, reportManager, segmentViewSettings, eventBus)
        {
            _wordFormsService = wordFormsService;
            _terminologyWindowService = terminologyWindowService;
            _settingsService = settingsService;
    
            InitializeCommands();
            // Starts with an empty collection so DetachWordFormHandlers and AddWordForm have
            // something to work on before the first selection.
            TerminologyWords = new ObservableCollection<WordFormViewModel>();
            _eventBus.Subscribe<WordFormChangedMessage>(this, m =>
            {
                // Skips messages this instance published itself, since its own collection already
                // holds that change; reloading here would rebuild the list needlessly.
                if (!Equals(m.Sender))
                {
                    LoadTerminologyWords();
                }
            });
        }
    
        #region methods
        protected override void OnSelectedErrorChanged()
        {
            // Reloaded first so the notifications below report the new list; the computed
            // properties have no setters of their own and are raised here.
            LoadTerminologyWords();
            base.OnSelectedErrorChanged();
            OnPropertyChanged(nameof(IsTermPanelEnabled));
            OnPropertyChanged(nameof(TerminologyWords));
            OnPropertyChanged(nameof(WordFormsStoragePath));
            OnPropertyChanged(nameof(IsWordFormsFallback));
            OnPropertyChanged(nameof(WordFormsFallbackTooltip));
        }
    
        private void LoadTerminologyWords()
        {
            // With no selection the previous list is kept as it is.
            if (SelectedError == null) return;
            // Old items must lose their handler before the list is replaced, or edits on them
            // would still be saved through UpdateWordForm.
            DetachWordFormHandlers();
            var correctForms = CreateWordFormViewModels(true);
            var incorrectForms = CreateWordFormViewModels(false);
            // Correct forms come before incorrect ones; Union drops items that WordFormViewModel's
            // equality treats as duplicates.
            TerminologyWords = correctForms.Union(incorrectForms).AsObservable();
        }

        // Detach FormChanged from the current word form view models
        private void DetachWordFormHandlers()
        {
            if (TerminologyWords == null) return;
            foreach (var wf in TerminologyWords)
            {
                wf.FormChanged -= UpdateWordForm;
            }
        }
    
        private List<WordFormViewModel> CreateWordFormViewModels(bool isCorrect)
        {
            var language = SelectedError.Tu.Languages.Target;
            var terms = isCorrect ? SelectedError.Term.CorrectTranslations : SelectedError.Term.ForbiddenTranslations;
            var result = new List<WordFormViewModel>();

            // Empty or null translations are skipped.
            foreach (var term in terms.Where(t => !string.IsNullOrEmpty(t)))
            {
                var wordFormViewModels = _wordFormsService.GetForms(term, language)
                    .Select(f => new WordFormViewModel(f, isCorrect))
                    .ToList();

                result.AddRange(wordFormViewModels);

                // A term with stored forms is done; otherwise a placeholder with an empty form
                // list is added so the term still shows up, and it is not saved here.
                if (wordFormViewModels.Any()) continue;
                
                var newWordForm =
                    new WordForm(
                        new WordModel { BaseWord = term, Lcid = language.Id },
                        new List<WordFormModel>());
                result.Add(new WordFormViewModel(newWordForm, isCorrect));
            }

            // Every item, whether stored or a placeholder, is wired so that later edits are saved.
            result.ForEach(wf => wf.FormChanged += UpdateWordForm);
            return result;
        }
    
        private void InitializeCommands()
        {
            // Both add commands need a suggestion with a term and a value, because AddWordForm
            // reads them without null checks.
            Func<bool> CanExecute = () => SelectedError != null &&
                                          SelectedError.Suggestion != null &&
                                          SelectedError.Suggestion.Term != null &&
                                          SelectedError.Suggestion.Value != null;
    
            AddWordFormCommand = new RelayCommand(() => AddWordForm(isCorrect: true), CanExecute);
            AddIncorrectWordFormCommand = new RelayCommand(() => AddWordForm(isCorrect:false), CanExecute);
            OpenWordFormsEditorCommand = new RelayCommand(OpenWordFormsEditor);
        }
    
        private void AddWordForm(bool isCorrect)
        {
            var baseWord = SelectedError.Suggestion.Term;
            var newForm = SelectedError.Suggestion.Value;
            // Only correct words are searched, case-insensitively, so suggestion term "Server"
            // matches an item whose Word is "server".
            var existedWord = TerminologyWords
                .FirstOrDefault(w => w.IsCorrectWord && w.Word.Equals(baseWord, StringComparison.InvariantCultureIgnoreCase));
    
            // A new word takes its case sensitivity from the target settings; an existing word
            // keeps its model and therefore its Id for the new form.
            var wordModel = existedWord == null
                ? new WordModel
                {
                    BaseWord = baseWord,
                    Lcid = SelectedError.Tu.Languages.Target.Id,
                    IsCaseSensitive = IsCaseSensitiveCheckEnabled
                }
                : existedWord.WordForm.WordModel;
    
            var newWordFormModel = new WordFormModel(wordModel.Id)
            {
                Form = newForm,
                IsCorrect = isCorrect
            };

            // The saved WordForm carries the full form list, so the existing correct and incorrect
            // forms are copied and the new one is appended.
            var wordFormsList = (existedWord != null)
                ? existedWord.WordForm.CorrectFormModels.Union(existedWord.WordForm.IncorrectFormModels).ToList()
                : new List<WordFormModel>();
            wordFormsList.Add(newWordFormModel);

            var newWordForm = new WordForm(wordModel, wordFormsList);

            if (existedWord != null)
            {
                // The item is swapped at the same index, and the handler moves from the old view
                // model to the new one.
                var existedWordIndex = TerminologyWords.IndexOf(existedWord);
                existedWord.FormChanged -= UpdateWordForm;
                TerminologyWords[existedWordIndex] = new WordFormViewModel(newWordForm, existedWord.IsCorrectWord);
                TerminologyWords[existedWordIndex].FormChanged += UpdateWordForm;
                OnPropertyChanged(nameof(TerminologyWords));
            }
            else
            {
                // A new word is always listed as a correct word; isCorrect only marks the added
                // form.
                TerminologyWords.Add(new WordFormViewModel(newWordForm, isCorrectWord: true));
                TerminologyWords.Last().FormChanged += UpdateWordForm;
            }
    
            // Other listeners reload from the broadcast, while this instance ignores it because it
            // is the sender.
            _wordFormsService.Save(newWordForm);
            _eventBus.Publish(new WordFormChangedMessage(newWordForm, this));
        }
    
        private void OpenWordFormsEditor()
        {
            _terminologyWindowService.ShowWordFormsEditor();
        }
    
        private bool IsCaseSensitiveCheckEnabled =>
            _settingsService.Settings.Terminology.TargetSettings.IsCaseSensitive.Value;

        protected override void GenerateReport()
        {
            // The report uses the current segment tag mode.
            var arguments = new ReportArguments(ReportType.Terminology, _segmentViewSettings.TagMode);
            _reportManager.CreateReport(arguments);
        }

        protected override List<KeyValuePair<string, string>> GetAdditionCopyInfo()
        {
            return new List<KeyValuePair<string, string>>
            {
                new(Presentation.Resources.ReportContent.Description, SelectedError.Kind.Message),
                new(Soltenor.Core.Resources.Terminology.TermColumnTitle, SelectedError.Term.SourceTerm)
            };
        }

        protected override bool CanCreateReport() => _reportManager.CanCreateReport(ReportType.Terminology);
        protected override List<TerminologyError> GetIgnoredGroupErrors()
        {
            if (SelectedError == null) return new List<TerminologyError>();
            var term = SelectedError.Term.SourceTerm;
            // The group is every error whose source term equals the selected one under ordinal,
            // case-sensitive comparison.
            return Errors.Where(e => e.Term.SourceTerm.Equals(term)).ToList();
        }
        protected override void GenerateReportByLanguages()
        {
            var arguments = new ReportArguments(ReportType.Terminology, _segmentViewSettings.TagMode);
            _reportManager.CreateReportByLanguages(arguments);
        }

        // Detach FormChanged and unsubscribe the eventBus handlers to prevent leaks
        protected override void Dispose(bool disposing)
        {
            // Handlers and the subscription are released only on explicit disposal; the base class
            // still runs in both cases.
            if (disposing)
            {
                DetachWordFormHandlers();
                _eventBus.Unsubscribe<WordFormChangedMessage>(this);
            }
            base.Dispose(disposing);
        }
    
        private void UpdateWordForm(WordForm wordForm)
        {
            // Edits made in a word form item are saved at once and broadcast with this instance as
            // sender, so the other views reload.
            _wordFormsService.Save(wordForm);
            _eventBus.Publish(new WordFormChangedMessage(wordForm, this));
        }
    
        #endregion
    }
}
