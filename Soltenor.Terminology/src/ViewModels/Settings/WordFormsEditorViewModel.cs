/*
 * Backs the word-forms editor by listing stored word forms as WordFormViewModel wrappers and
 * saving each edit through the word-forms service. It also adds and deletes forms, imports them
 * from a file and exports them as a report. Words load when IsVisible is set to true, and they
 * reload whenever some other sender publishes WordFormChangedMessage. Each local change is
 * published with this instance as the sender, so the view model ignores its own echoes. IsBusy
 * guards import and bulk deletion, whose storage work runs on a background task.
 */
using DevExpress.Xpf.Grid;
using DevExpress.Mvvm.Native;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Soltenor.API.Licenses;
using Soltenor.Core.Messages.Report;
using Soltenor.Core.Messaging;
using Soltenor.Core.Mvvm;
using Soltenor.Core.Prism.Commands;
using Soltenor.DataStorage.Storages;
using Soltenor.Presentation.CustomControls;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Reports.Builders.Managers.Interfaces;
using Soltenor.Presentation.UI.Services.Interfaces;
using Soltenor.Resources.Presentation;
using Soltenor.Terminology.Domain.Enums;
using Soltenor.Terminology.Resources;
using Soltenor.Terminology.Views.Settings;
using Soltenor.Terminology.WordForms;
using Soltenor.Terminology.WordForms.Models;
using Soltenor.Terminology.WordForms.Services.Interfaces;
using Soltenor.Utilities;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.Logs;

namespace Soltenor.Terminology.ViewModels.Settings
{
    [Export]
    public class WordFormsEditorViewModel : ViewModelBase
    {
        private readonly IDialogService _dialogService;
        private readonly IWordFormsService _wordFormsService;
        private readonly IReportManager _reportManager;
        private readonly IImportWordFormsService _importWordFormsService;
        private readonly ILicenseApi _licenseApi;
        private readonly IEventBus _eventBus;
        private readonly IMessageService _messageService;
        private readonly ILogger _logger;

        /// <summary>
        /// Stays null until the first load, and is then replaced as a whole by LoadWords and by
        /// bulk deletion, so bindings are told through SetProperty.
        /// </summary>
        private ObservableCollection<WordFormViewModel> _wordForms;
        /// <summary>
        /// Starts empty rather than null, so RemoveSelectedWordForms can call Any before anything
        /// has been selected.
        /// </summary>
        private ObservableCollection<WordFormViewModel> _selectedWordForms = new ObservableCollection<WordFormViewModel>();
        private string _title;
        private bool _isBusy;
        private bool _isVisible;

        public ObservableCollection<WordFormViewModel> WordForms
        {
            get => _wordForms;

            set => SetProperty(ref _wordForms, value);
        }

        public ObservableCollection<WordFormViewModel> SelectedWordForms
        {
            get => _selectedWordForms;
            set => SetProperty(ref _selectedWordForms, value);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public bool IsBusy
        {
            get => _isBusy;

            set
            {
                // The CanExecute checks for export and import read IsBusy, so IsNotBusy is
                // announced and commands are re-queried only when the value actually changes.
                if (SetProperty(ref _isBusy, value))
                {
                    OnPropertyChanged(nameof(IsNotBusy));
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        public bool IsNotBusy => !_isBusy;

        public bool IsVisible
        {
            get => _isVisible;

            // No change notification is raised here. Every assignment of true, even a repeated
            // one, refreshes the title and reloads every word form, while false only stores the
            // value.
            set
            {
                _isVisible = value;

                if (_isVisible)
                {
                    SetTitle();
                    LoadWords();
                }
            }
        }

        public List<Language> Languages { get; private set; }

        public RelayCommand ExportWordFormsCommand { get; private set; }

        public RelayCommand ImportWordFormsCommand { get; private set; }

        public ICommand RemoveWordFormCommand { get; private set; }

        public ICommand AddWordFormCommand { get; private set; }

        public ICommand RemoveSelectedWordFormsCommand { get; private set; }

        public ICommand CloseWordFormEditor { get; private set; }

        public event Action CloseRequested;

        // Ctors
        [ImportingConstructor]
        public WordFormsEditorViewModel(
            IDialogService dialogService,
            IWordFormsService wordFormsService,
            IEventBus eventBus,
            IReportManager reportManager,
            IImportWordFormsService importWordFormsService,
            ILicenseApi licenseApi,
            IMessageService messageService,
            ILogger logger)
        {
            _dialogService = dialogService;
            _wordFormsService = wordFormsService;
            _reportManager = reportManager;
            _importWordFormsService = importWordFormsService;
            _licenseApi = licenseApi;
            _messageService = messageService;
            _eventBus = eventBus;
            _logger = logger;

            // Both starting a check and closing a report close the editor; the report-closed
            // handler is marshalled to the UI thread.
            _eventBus.Subscribe<StartCheckingMessage>(this, m => Close());
            _eventBus.SubscribeOnUIThread<ReportClosedMessage>(this, m => Close());
            _eventBus.Subscribe<WordFormChangedMessage>(this, m =>
            {
                // Messages this instance sent are skipped because its list already reflects the
                // change, while changes from any other sender trigger a full reload.
                if (!this.Equals(m.Sender))
                {
                    LoadWords();
                }
            });

            InitializeCommands();
            InitializeLanguages();
        }

        // Initialization
        private void InitializeCommands()
        {
            // Export needs an idle editor and a loaded list that passes IsNotNullAndFull; import
            // needs only an idle editor.
            ExportWordFormsCommand = new RelayCommand(Export, () => !IsBusy && WordForms.IsNotNullAndFull());
            ImportWordFormsCommand = new RelayCommand(ImportAsync, () => !IsBusy);
            RemoveWordFormCommand = new RelayCommand<WordFormViewModel>(RemoveWordForm);
            AddWordFormCommand = new RelayCommand<EditorEventArgs>(AddWordForm);
            RemoveSelectedWordFormsCommand = new RelayCommand<KeyEventArgs>(RemoveSelectedWordForms);
            CloseWordFormEditor = new RelayCommand(CloseEditor);
        }

        private void InitializeLanguages()
        {
            Languages = _licenseApi.GetLicenseInfo().Restrictions.AvailableLanguages
                .OrderBy(l => l.LocalizedName)
                .ToList();
            // Root is taken out after the available languages are sorted by localized name, so it
            // is never offered.
            Languages.Remove(Language.Root);
        }

        private void SetTitle()
        {
            IStorage storage = _wordFormsService.GetCurrentStorage();
            // With no current storage the path is empty, so the title ends in "()".
            string storagePath = storage != null ? storage.StoragePath : string.Empty;
            Title = $"{Resources.WordForms.WordFormsEditorWindowTitle} ({storagePath})";
        }

        private void LoadWords()
        {
            WordForms = _wordFormsService.GetAll()
                .Select(wf => new WordFormViewModel(wf, true))
                .AsObservable();

            // Hooks each new wrapper so that edits to it are saved and broadcast through
            // UpdateWordForm.
            WordForms.ForEach(wf => wf.FormChanged += UpdateWordForm);
        }

        private void UpdateWordForm(WordForm wordForm)
        {
            _wordFormsService.Save(wordForm);
            // The sender is this instance, so its own subscription does not reload the list.
            _eventBus.Publish(new WordFormChangedMessage(wordForm, this));
        }

        // Operations
        private void Close()
        {
            CloseRequested.Raise();
        }

        private void CloseEditor()
        {
            // Does not raise CloseRequested itself; it only announces the close on the event bus.
            _eventBus.Publish(new WordFormEditorClosed());
        }

        private void Export()
        {
            _reportManager.CreateReport(new ReportArguments(ReportType.WordForms));
        }

        private async void ImportAsync()
        {
            // Guards against re-entry while an import or bulk deletion is still running.
            if (IsBusy)
            {
                return;
            }

            IFileDialog openFileDialog = _dialogService.GetImportWordFormDialog();
            bool isOpen = openFileDialog.ShowDialog();

            // A cancelled dialog returns before IsBusy is touched.
            if (!isOpen)
            {
                return;
            }

            string fileName = openFileDialog.FileName;
            IsBusy = true;

            try
            {
                // Parsing, saving and flushing run on the thread pool, and LoadWords runs after
                // the await on the calling context.
                await Task.Run(() =>
                {
                    List<WordForm> wordForms = _importWordFormsService.Import(fileName);
                    _wordFormsService.Save(wordForms);
                    _wordFormsService.Flush();
                });

                LoadWords();
            }
            catch (Exception ex)
            {
                // Any failure, whether in parsing or in saving, shows the file-busy message and is
                // logged.
                _messageService.ShowInformationMessage(UserMessages.FileIsBusy);
                _logger.Error(ex);
            }
            finally
            {
                // Runs on success and on failure, so the commands are enabled again.
                IsBusy = false;
            }
        }

        private void RemoveWordForm(WordFormViewModel wordFormViewModel)
        {
            // The wrapper is removed from the list only if present, but the form is marked
            // deleted, deleted from storage and published either way.
            if (WordForms.Contains(wordFormViewModel))
            {
                WordForms.Remove(wordFormViewModel);
            }

            wordFormViewModel.WordForm.IsDeleted = true;
            _wordFormsService.Delete(wordFormViewModel.WordForm);
            _eventBus.Publish(new WordFormChangedMessage(wordFormViewModel.WordForm, this));
        }

        private void AddWordForm(EditorEventArgs args)
        {
            // Only the grid's new-item row creates a form; edits in existing rows return here.
            if (args.RowHandle != GridControl.NewItemRowHandle)
            {
                return;
            }

            WordForm wordForm = WordForm.EmptyForm;
            WordFormViewModel newWordFormViewModel = new WordFormViewModel(wordForm, true);
            newWordFormViewModel.FormChanged += UpdateWordForm;
            WordForms.Add(newWordFormViewModel);
            // The blank form is saved at once so it exists in storage, and later edits reach
            // storage through FormChanged.
            _wordFormsService.Save(wordForm);
            _eventBus.Publish(new WordFormChangedMessage(wordForm, this));
        }

        private async void RemoveSelectedWordForms(KeyEventArgs args)
        {
            // Acts only on the Delete key with a non-empty selection.
            if (args.Key != Key.Delete || !SelectedWordForms.Any())
            {
                return;
            }

            if (IsBusy)
            {
                return;
            }

            // The selection is copied before the await so the work uses a fixed list, and the set
            // gives fast membership checks when the list is rebuilt.
            var toRemove = SelectedWordForms.ToList();
            var toRemoveSet = new HashSet<WordFormViewModel>(toRemove);

            IsBusy = true;
            try
            {
                await Task.Run(() =>
                {
                    // Every selected form is marked and deleted, and then a single Flush commits
                    // the batch.
                    foreach (var fmWrapper in toRemove)
                    {
                        fmWrapper.WordForm.IsDeleted = true;
                        _wordFormsService.Delete(fmWrapper.WordForm);
                    }

                    _wordFormsService.Flush();
                });

                // Clear selection and update wrapper collection
                SelectedWordForms.Clear();
                // The list is rebuilt instead of removing items one by one; for example, 5 forms
                // with 2 selected yield a new collection of 3 and one property change.
                WordForms = new ObservableCollection<WordFormViewModel>(
                    WordForms.Where(w => !toRemoveSet.Contains(w)));

                foreach (var fmWrapper in toRemove)
                {
                    // One change message is sent per removed form, and only after storage has been
                    // flushed.
                    _eventBus.Publish(new WordFormChangedMessage(fmWrapper.WordForm, this));
                }
            }
            catch (Exception ex)
            {
                // If the task throws, the lines after the await are skipped, so the selection and
                // list stay as they were and the error is only logged.
                _logger.Error(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
