/*
 * Backs an editable list of glossary terms: it holds the term collection, watches it and every
 * term in it so that one TermsUpdated event reports any change, and runs import, export, adding
 * and deleting through commands. Replacing Terms moves the collection-change handler to the new
 * collection and subscribes to each item's PropertyChanged. Source and target languages come from
 * the language service and are reloaded whenever a LanguagesListChangedMessage arrives. When terms
 * exist, the languages are picked from the first term's ids. Choosing a target language rebuilds
 * TermFilter. While an import runs, IsImporting disables the import, export and delete-all
 * commands.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Grid;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.Extensions;
using Soltenor.Core.Messages.Languages;
using Soltenor.Core.Messaging;
using Soltenor.Core.Mvvm;
using Soltenor.Core.Prism.Commands;
using Soltenor.Presentation.CustomControls;
using Soltenor.Presentation.Projects.Services.Interfaces;
using Soltenor.Presentation.UI.Services.Interfaces;
using Soltenor.Terminology.Domain.Criterias;
using Soltenor.Terminology.Domain.Enums;
using Soltenor.Terminology.Glossaries.Intefaces;
using Soltenor.Terminology.Resources;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.Logs;
using Soltenor.Utilities.System;

namespace Soltenor.Terminology.ViewModels.Settings;

[Export]
public sealed class TerminologyListViewModel : ViewModelBase
{
    #region Event
    /// <summary>
    /// Raised for every collection change and for every property change of a tracked term, so
    /// listeners get one signal for both kinds of edit.
    /// </summary>
    public event Action TermsUpdated;
    #endregion

    #region Private fields
    private readonly IDialogService _dialogService;
    private readonly IExchangeGlossaryManager _exchangeManager;
    private readonly ISystemUtils _systemUtils;
    private readonly IProjectService _projectService;
    private readonly IMessageService _messageService;
    private readonly ILanguageService _languageService;
    private readonly ILogger _logger;

    private RangeObservableCollection<TermViewModel> _terms;
    private ObservableCollection<TermViewModel> _selectedTerms;
    private bool _isShowProgressRing;
    private bool _isImporting;
    private ObservableCollection<Language> _languages;
    private Language _targetLanguage;
    /// <summary>
    /// Exposed to the view and rebuilt by OnSearchCriteriaChanged as an equality test on
    /// TargetLanguageId.
    /// </summary>
    private CriteriaOperator _termFilter;
    #endregion

    #region Properties

    public RangeObservableCollection<TermViewModel> Terms
    {
        get => _terms;
        set
        {
            // The previous collection is kept so its handler can be removed, but only after
            // SetProperty reports a real change.
            var oldTerms = _terms;

            var result = SetProperty(ref _terms, value);
            if (result == false)
                return;

            if (oldTerms != null)
                oldTerms.CollectionChanged -= OnTermsCollectionChanged;


            if (_terms != null)
            {
                _terms.CollectionChanged += OnTermsCollectionChanged;
                // CollectionChanged only reports later changes, so items already in the new
                // collection are tracked here.
                foreach (var term in _terms)
                    Track(term);
            }
        }
    }

    public ObservableCollection<TermViewModel> SelectedTerms
    {
        get => _selectedTerms;
        set => SetProperty(ref _selectedTerms, value);
    }

    public bool IsShowProgressRing
    {
        get => _isShowProgressRing;
        set => SetProperty(ref _isShowProgressRing, value);
    }

    public bool IsImporting
    {
        get => _isImporting;
        private set
        {
            // The CanExecute predicates of several commands read IsImporting, so WPF's
            // CommandManager is asked to query them again.
            if (SetProperty(ref _isImporting, value))
                CommandManager.InvalidateRequerySuggested();
        }
    }

    public ObservableCollection<Language> Languages
    {
        get => _languages;
        set => SetProperty(ref _languages, value);
    }

    public Language TargetLanguage
    {
        get => _targetLanguage;
        set
        {
            // The filter is rebuilt only when the value actually changes.
            if (SetProperty(ref _targetLanguage, value))
            {
                OnSearchCriteriaChanged();
            }
        }
    }

    public CriteriaOperator TermFilter
    {
        get => _termFilter;
        set => SetProperty(ref _termFilter, value);
    }

    /// <summary>
    /// Set only by SetSelectedLanguages. AddNewTerm reads it, and OnSearchCriteriaChanged requires
    /// it to be non-null.
    /// </summary>
    private Language SourceLanguage { get; set; }
    #endregion
        
    #region Commands

    public ICommand DeleteItem { get; private set; }
    public ICommand DeleteAllItems { get; private set; }
    public ICommand Import { get; private set; }
    public ICommand Export { get; private set; }
    public ICommand DeleteSelectedTermsCommand { get; private set; }
    public ICommand AddNewTermCommand { get; private set; }
    #endregion
    

    #region Constructors
    [ImportingConstructor]
    public TerminologyListViewModel(
        IDialogService dialogService,
        IExchangeGlossaryManager exchangeManager,
        ISystemUtils systemUtils,
        IProjectService projectService,
        IMessageService messageService,
        IEventBus eventBus,
        ILanguageService languageService,
        ILogger logger)
    {
        _dialogService = dialogService;
        _exchangeManager = exchangeManager;
        _systemUtils = systemUtils;
        _projectService = projectService;
        _messageService = messageService;
        _languageService = languageService;
        _logger = logger;

        _selectedTerms = new ObservableCollection<TermViewModel>();

        // Each change to the language list refreshes the choices and reapplies the selection.
        eventBus.Subscribe<LanguagesListChangedMessage>(this, m => ReloadLanguages());

        ReloadLanguages();

        InitializeCommands();
    }
    #endregion

    #region Private Methods
    private void ReloadLanguages()
    {
        // Language.Root is left out, and the rest are sorted by localized name, so First() is the
        // alphabetically first language.
        Languages = _languageService.GetAll(true)
            .Where(l => !l.Equals(Language.Root))
            .OrderBy(l => l.LocalizedName)
            .AsObservable();

        SetSelectedLanguages();
    }

    private void SetSelectedLanguages()
    {
        // With no languages, the current source and target are left untouched.
        if (Languages == null || !Languages.Any())
            return;

        Language sourceLanguage;
        if (Terms == null || !Terms.Any())
        {
            sourceLanguage = Languages.First();
        }
        else
        {
            // Uses the first term's source language id and falls back to the first language when
            // that id is not in the list.
            sourceLanguage = Languages.FirstOrDefault(l => l.Id == Terms.First().SourceLanguageId) ?? Languages.First();
        }

        // The source must be set before the target, because setting TargetLanguage runs
        // OnSearchCriteriaChanged, which returns early while SourceLanguage is null.
        SourceLanguage = sourceLanguage;

        Language targetLanguage;
        if (Terms == null || !Terms.Any())
        {
            targetLanguage = GetDefaultTargetLanguage();
        }
        else
        {
            targetLanguage = Languages.FirstOrDefault(l => l.Id == Terms.First().TargetLanguageId) ?? GetDefaultTargetLanguage();
        }

        TargetLanguage = targetLanguage;
    }

    private Language GetDefaultTargetLanguage()
    {
        // The first language is skipped so that it does not double as the source. For example, [A,
        // B, C] gives B, while a list holding only [A] gives A.
        var targetLanguages = Languages.Count > 1 ? Languages.Skip(1) : Languages;
        return targetLanguages.FirstOrDefault() ?? Languages.First();
    }
        
    private void OnTermsCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
    {
        // A Reset carries no NewItems, so the whole collection is tracked again. Track's
        // unsubscribe step keeps this from adding duplicate handlers.
        if (args.Action == NotifyCollectionChangedAction.Reset)
        {
            foreach (TermViewModel term in Terms)
            {
                Track(term);
            }
        }
        else if (args.NewItems != null)
        {
            foreach (TermViewModel term in args.NewItems)
            {
                Track(term);
            }
        }

        TermsUpdated.Raise();
    }

    private void Track(TermViewModel term)
    {
        // Removing the handler before adding it makes repeated calls for the same term leave
        // exactly one subscription.
        term.PropertyChanged -= OnTermPropertyChanged;
        term.PropertyChanged += OnTermPropertyChanged;
    }

    private void OnTermPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        TermsUpdated.Raise();
    }

    private void InitializeCommands()
    {
        DeleteItem = new RelayCommand<TermViewModel>(DoDeleteItem);
        DeleteAllItems = new RelayCommand(DoDeleteAllItems, () => !IsImporting && Terms.IsNotNullAndFull());
        Import = new RelayCommand<ImportGlossaryMode>(DoImport, mode => !IsImporting);
        Export = new RelayCommand(DoExport, () => !IsImporting && Terms.IsNotNullAndFull());
        DeleteSelectedTermsCommand = new RelayCommand<KeyEventArgs>(DeleteSelectedTerms);
        AddNewTermCommand = new RelayCommand<EditorEventArgs>(AddNewTerm);
    }

    /// <summary>
    /// Returns at once while another import is running or when no files are given. If none of the
    /// files is supported, the flags are never set.
    /// </summary>
    public async Task ImportTermsAsync(string[] fileNames, ImportGlossaryMode mode = ImportGlossaryMode.Universal, bool ignoreFirstRow = false)
    {
        if (IsImporting || fileNames == null)
            return;

        var filePaths = fileNames.Where(f => _exchangeManager.IsFileSupported(f)).ToList();

        if (filePaths.Count == 0)
            return;

        IsImporting = true;
        IsShowProgressRing = true;
            
        try
        {
            foreach (var filename in filePaths)
            {
                try
                {
                    var criteria = new ImportGlossaryCriteria
                    {
                        Mode = mode,
                        IgnoreTheFirstRow = ignoreFirstRow
                    };

                    // The current terms are read again for each file, so every file is merged into
                    // the result left by the previous one.
                    var currentTerms = Terms.Select(x => x.Term).ToList();

                    var merged = await _exchangeManager.ImportAsync(filename, criteria, currentTerms);
                    // A null result skips this file and leaves Terms unchanged.
                    if (merged == null)
                        continue;

                    // The view models are built on the thread pool. After the await, ReplaceAll
                    // runs on the awaiting context.
                    var allTermVMs = await Task.Run(() => merged.Select(t => new TermViewModel(t)).ToList());
                    Terms.ReplaceAll(allTermVMs);
                }
                catch (Exception ex)
                {
                    // A failing file is logged and reported, and the loop moves on to the next
                    // file.
                    _logger.Error(ex);
                    _messageService.ShowErrorMessage(Presentation.Resources.ReportContent.TermsImportFailed + "\n" + ex.Message);
                }
            }
        }
        finally
        {
            // Runs even after failures. The flags are cleared, and the languages are picked again
            // from the possibly new first term.
            IsShowProgressRing = false;
            IsImporting = false;
            SetSelectedLanguages();
        }
    }

    private async Task ExportTerms(string path)
    {
        try
        {
            // The term snapshot and the export both run off the calling thread. Failures are
            // logged and shown here instead of being rethrown.
            await Task.Run(() =>
            {
                var termsExport = Terms.Select(x => x.Term).ToList();
                _exchangeManager.Export(termsExport, path);
            });
        }
        catch (Exception ex)
        {
            _logger.Error(ex);
            _messageService.ShowErrorMessage("Cannot export terms.\n" + ex.Message);
        }
    }
        
    private void OnSearchCriteriaChanged()
    {
        if (SourceLanguage == null || TargetLanguage == null)
            return;

        // Only the target language filters the list. The source language only guards against
        // running before both are set.
        TermFilter = new BinaryOperator("TargetLanguageId", TargetLanguage.Id, BinaryOperatorType.Equal);
    }
    #endregion
        
    #region Command handlers
    private void DoDeleteItem(TermViewModel item)
    {
        Terms.Remove(item);
    }

    private void DoDeleteAllItems()
    {
        Terms.Clear();
    }

    /// <summary>
    /// Being async void, it catches exceptions from the dialog or the import itself and writes them
    /// to the crash log. Errors for each file are already handled inside ImportTermsAsync.
    /// </summary>
    private async void DoImport(ImportGlossaryMode mode)
    {
        var dlg = _dialogService.GetImportedFileGlossaryDialog();

        try
        {
            if (dlg.ShowDialog())
            {
                await ImportTermsAsync(dlg.FileNames, mode, dlg.IgnoreTheFirstRow);
            }
        }
        catch (Exception ex)
        {
            CrashFileLogger.Log(ex, "TerminologyListViewModel.DoImport.ShowDialog");
        }
    }

    private async void DoExport()
    {
        // The file name offered by default is the current project's name followed by "_Terms".
        var filename = $"{_projectService.CurrentProject.Name}_Terms";

        var dlg = _dialogService.GetExportedFileGlossaryDialog(filename);
        if (dlg.ShowDialog())
        {
            IsShowProgressRing = true;

            try
            {
                var filepath = dlg.FileName;

                await ExportTerms(filepath);
                // Once the export finishes, the exported file is opened through the system process
                // starter.
                _systemUtils.Process.Start(filepath);
            }
            catch (Exception ex)
            {
                _messageService.ShowReportErrorMessage(ex.Message);
            }
            finally
            {
                IsShowProgressRing = false;
            }
        }
    }

    private void DeleteSelectedTerms(KeyEventArgs args)
    {
        // Acts only on the Delete key with more than one selected term. With zero or one selected,
        // nothing happens here.
        if (args.Key == Key.Delete && SelectedTerms.Count > 1)
        {
            // The selection is copied before removal, and it is cleared afterwards so that no
            // removed items stay selected.
            Terms.RemoveRange(SelectedTerms.ToList());
            SelectedTerms.Clear();
        }
    }

    private void AddNewTerm(EditorEventArgs args)
    {
        // Only edits in the grid's new-item row create a term. The term gets the current source
        // and target ids and empty text and lists, and is inserted at the top of the list.
        if (args.RowHandle == GridControl.NewItemRowHandle)
        {
            var term = new Term
            {
                SourceLanguageId = SourceLanguage.Id,
                TargetLanguageId = TargetLanguage.Id,
                SourceTerm = string.Empty,
                CorrectTranslations = new List<string>(),
                ForbiddenTranslations = new List<string>(),
                ReferenceGlossary = string.Empty
            };

            Terms.Insert(0, new TermViewModel(term));
        }
    }

    #endregion
}
