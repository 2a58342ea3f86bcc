/*
 * Runs a text search over the translation units of every loaded file and shows each hit as a
 * SearchTuViewModel row that supports preview, single replace and replace-all. A search passes a
 * license check, runs ISearchManager on a worker thread, fills SearchResult, applies the
 * replacement preview and then recomputes ReplaceAllIsEnabled. Event-bus messages keep the list
 * current: a file-list change clears it, and a changed target re-searches only that unit, then
 * replaces or removes its row. Edits to either SearchOptions object set SettingsChanged, which
 * saving the options as a custom check clears. Reports are built from the rows, the options' flags
 * and their patterns.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Soltenor.Core.AppSettings.Implementations;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.AppSettings.SpecificSettings.Custom;
using Soltenor.Core.Checking.Services.Searchers;
using SearchOptions = Soltenor.Core.Checking.Services.Searchers.SearchOptions;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Extensions;
using Soltenor.Core.Licensing;
using Soltenor.Core.Messages.Files;
using Soltenor.Core.Messages.Segments;
using Soltenor.Core.Messaging;
using Soltenor.Core.Prism.Commands;
using Soltenor.Core.Segments;
using Soltenor.Presentation.CustomControls;
using Soltenor.Presentation.Report.ViewModels;
using Soltenor.Presentation.Reports.Builders.Managers.Interfaces;
using Soltenor.Presentation.UI.Services.Interfaces;
using Soltenor.Utilities.Logs;

namespace Soltenor.Presentation.Search.ViewModels
{
    /// <summary>
    /// MEF exports the class, and the ImportingConstructor attribute marks the constructor whose
    /// arguments composition supplies.
    /// </summary>
    [Export]
    public class SearchViewModel : TabViewModel
    {
        private readonly IBlFileService _fileService;
        private readonly IWindowViewService _windowViewService;
        private readonly IAppSettingsService _settingsService;
        private readonly IMessageService _messageService;
        private readonly ICommonReportManager _reportManager;
        private readonly ISearchManager _searchManager;
        private readonly ILicenseSessionService _licenseSession;

        private SearchTuViewModel _selectedSearchResult;
        public override string HeaderInfo => Core.Resources.Search.SearchTabHeader;
        public SearchTuViewModel SelectedSearchResult
        {
            get => _selectedSearchResult;
            set => SetProperty(ref _selectedSearchResult, value);
        }
        private ObservableCollection<SearchTuViewModel> _searchResult;
        public ObservableCollection<SearchTuViewModel> SearchResult
        {
            get => _searchResult;
            set => SetProperty(ref _searchResult, value);
        }
        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }
        public SearchOptions SourceOptions { get; private set; }
        public SearchOptions TargetOptions { get; private set; }

        private SearchMode _searchMode;
        public SearchMode SearchMode
        {
            get => _searchMode;
            set => SetProperty(ref _searchMode, value);
        }
        private string _replacementText;
        public string ReplacementText
        {
            get => _replacementText;
            set => SetProperty(ref _replacementText, value);
        }
        /// <summary>
        /// Starts true, so options not yet stored as a custom check count as changed. Any property
        /// change on either options object sets it back to true, and only AddCustomCheck clears it.
        /// </summary>
        private bool _settingsChanged = true;

        public bool SettingsChanged
        {
            get => _settingsChanged;
            set => SetProperty(ref _settingsChanged, value);
        }
        /// <summary>
        /// Recomputed after every full search and after every single-unit update. It is true when
        /// at least one row is editable.
        /// </summary>
        private bool _replaceAllIsEnabled;

        public bool ReplaceAllIsEnabled
        {
            get => _replaceAllIsEnabled;
            set => SetProperty(ref _replaceAllIsEnabled, value);
        }
        public ICommand ReplaceCommand { get; private set; }
        public ICommand ReplaceAllCommand { get; private set; }
        public ICommand AddCustomCheckCommand { get; private set; }
        public ICommand SearchCommand { get; private set; }
        public ICommand ShowFileCommand { get; private set; }
        public ICommand SetPreviewCommand { get; private set; }
        public ICommand GenerateReportCommand { get; private set; }
        public ICommand GenerateReportByLanguagesCommand { get; private set; }
        public ICommand EnterSearchCommand { get; private set; }

        [ImportingConstructor]
        public SearchViewModel(IBlFileService fileService,
                               IWindowViewService windowViewService,
                               IAppSettingsService settingsService,
                               IEventBus eventBus,
                               IMessageService messageService,
                               ICommonReportManager reportManager,
                               ISearchManager searchManager,
                               ILicenseSessionService licenseSession)
        {
            _fileService = fileService;
            _windowViewService = windowViewService;
            _settingsService = settingsService;
            _messageService = messageService;
            _reportManager = reportManager;
            _searchManager = searchManager;
            _licenseSession = licenseSession;
            // Clears the rows when the file list changes, so no row from the earlier set of files
            // remains.
            eventBus.SubscribeOnUIThread<FilesListChangedMessage>(this, x =>
            {
                SearchResult.Clear();
            });
            eventBus.SubscribeOnUIThread<TranslationUnitTargetChanged>(this,
                x => OnTargetChanged(x.TranslationUnit));
            SearchResult = new ObservableCollection<SearchTuViewModel>();
            SourceOptions = new SearchOptions();
            // Both option objects feed the same flag, so an edit on the source side or the target
            // side marks the settings as changed.
            SourceOptions.PropertyChanged += (o, e) =>
            {
                SettingsChanged = true;
            };
            TargetOptions = new SearchOptions();
            TargetOptions.PropertyChanged += (o, e) =>
            {
                SettingsChanged = true;
            };
            InitializeCommands();
        }
        /// <summary>
        /// Replace and ShowFile can run only while a row is selected. Both report commands can run
        /// only while there is at least one row.
        /// </summary>
        private void InitializeCommands()
        {
            ReplaceCommand = new RelayCommand(Replace, () => SelectedSearchResult != null);
            ReplaceAllCommand = new LongRunRelayCommand(ReplaceAll);
            AddCustomCheckCommand = new RelayCommand(AddCustomCheck);
            SearchCommand = new LongRunRelayCommand(Search);
            ShowFileCommand = new RelayCommand(ShowFile, () => SelectedSearchResult != null);
            SetPreviewCommand = new DeferedRelayCommand(SetPreview);
            GenerateReportCommand = new RelayCommand(GenerateReport, CanCreateReport);
            GenerateReportByLanguagesCommand = new RelayCommand(GenerateReportByLanguages, CanCreateReport);
            EnterSearchCommand = new RelayCommand<KeyEventArgs>(EnterSearch);
        }
        /// <summary>
        /// Finds the row by reference equality on the unit, then runs the search again on that unit
        /// alone. A null result means the unit no longer matches, so its row is removed. Otherwise
        /// the row is replaced by a new view model. For example, with rows [A, B, C], if B's new
        /// target no longer matches, the list becomes [A, C].
        /// </summary>
        private void OnTargetChanged(ITranslationUnit tu)
        {
            var tuIndex = -1;
            for (var i = 0; i < SearchResult.Count; i++)
            {
                if (SearchResult[i].Tu == tu)
                {
                    tuIndex = i;
                    break;
                }
            }

            if (tuIndex < 0) return;

            var tuRange = _searchManager.Search(tu, SearchMode, SourceOptions, TargetOptions);

            // The old row's target goes to InvalidateCache before the branch, so this happens
            // whether the row is removed or replaced.
            SegmentViewerPresenter.InvalidateCache(SearchResult[tuIndex].Target);

            if (tuRange == null)
            {
                SearchResult.RemoveAt(tuIndex);
                ReplaceAllIsEnabled = SearchResult.Any(y => y.IsEditable);
                return;
            }

            // Selection is checked before the slot is overwritten, because afterwards
            // SelectedSearchResult would still point at the old object. The new model then becomes
            // the selection.
            var isSelected = SelectedSearchResult == SearchResult[tuIndex];
            var newModel = new SearchTuViewModel(tuRange);

            SegmentViewerPresenter.InvalidateCache(newModel.Target);

            SearchResult[tuIndex] = newModel;
            if (isSelected) SelectedSearchResult = newModel;
            ReplaceAllIsEnabled = SearchResult.Any(y => y.IsEditable);
        }

        /// <summary>
        /// The selected row is captured before the await, so a selection change during the license
        /// check does not change which row gets replaced.
        /// </summary>
        private async void Replace()
        {
            var selected = SelectedSearchResult;
            if (selected == null || !await PassLicenseGate()) { return; }
            selected.Replace();
        }

        /// <summary>
        /// Replaces every editable row, then runs a full search again. That search passes the
        /// license gate a second time. The loop iterates a copy, so changes to SearchResult during
        /// the loop cannot break the enumeration.
        /// </summary>
        private async void ReplaceAll()
        {
            if (!await PassLicenseGate()) { return; }
            foreach (var model in SearchResult.Where(x => x.IsEditable).ToList())
            {
                model.Replace();
            }
            Search();
        }

        /// <summary>
        /// Sends the full names of all files to TryEnsureSlot on a worker thread. After the await,
        /// it shows the returned message if that call fails. The returned flag is what decides
        /// whether Replace, ReplaceAll and Search continue.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> PassLicenseGate()
        {
            var files = _fileService.GetAllFiles().Select(x => x.FullName).ToList();
            string message = null;
            var ok = await System.Threading.Tasks.Task.Run(
                () => _licenseSession.TryEnsureSlot(files, out message));
            if (!ok) { _messageService.ShowErrorMessage(message); }
            return ok;
        }

        /// <summary>
        /// Builds an active custom check entry from the current mode and both option objects,
        /// appends it to the settings' custom entries and marks the settings as saved.
        /// </summary>
        private void AddCustomCheck()
        {
            var entry = new CustomCheckEntry()
            {
                Name = new AppSetting<string>(Core.Resources.Search.CustomCheckFromSearch),
                IsActive = new AppSetting<bool>(true),
                SourceSettings = SourceOptions,
                TargetSettings = TargetOptions,
                CheckType = new AppSetting<SearchMode>(SearchMode)
            };
            _settingsService.Settings.Custom.Entries.Value.Add(entry);
            SettingsChanged = false;
        }
        private void ShowFile()
        {
            _windowViewService.ShowFileViewer(SelectedSearchResult.File, SelectedSearchResult.Index);
        }
        /// <summary>
        /// Does nothing while ReplacementText is null. Without regex, each row gets the literal
        /// text. With regex, each row gets one string per match. A single string uses the
        /// single-value overload, and any other count, including zero matches, uses the list
        /// overload.
        /// </summary>
        private void SetPreview()
        {
            if (ReplacementText == null) { return; }
            foreach (var result in SearchResult)
            {
                List<string> replacements;

                if (!TargetOptions.IsRegex)
                {
                    replacements = new List<string>() { ReplacementText };
                }
                else
                {
                    replacements = GetRegexReplacements(result);
                }
                if (replacements.Count == 1)
                {
                    result.SetPreview(replacements.First());
                }
                else
                {
                    result.SetPreview(replacements);
                }
            }
        }
        /// <summary>
        /// Starts a search only on a plain Return, meaning neither Shift nor Ctrl is held, and only
        /// when no search is already running.
        /// </summary>
        private void EnterSearch(KeyEventArgs args)
        {
            if (!IsBusy && args.Key == Key.Return && !Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.RightShift) && !Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
            {
                Search();
            }
        }
        /// <summary>
        /// Placeholders are handled from last to first, so rewriting one does not shift the indexes
        /// of those before it. For example, take "$2-$1" with groups ["ab", "a", "b"]. $1 at index
        /// 3 gives "$2-a", then $2 at index 0 gives "b-a". Without placeholders, the literal text
        /// is returned once.
        /// </summary>
        private List<string> GetRegexReplacements(SearchTuViewModel model)
        {
            var placeholders = Regex.Matches(ReplacementText, @"\$\d+").OfType<Match>().Reverse().ToList();
            if (!placeholders.Any()) { return new List<string>() { ReplacementText }; }
            // Matches come from the view that keeps tags when IncludeTags is set and from the view
            // without tags otherwise. They use the same regex built from TargetOptions.
            var matches = (TargetOptions.IncludeTags ? model.Target.Segment.Views.OriginalSkipLocks :
                model.Target.Segment.Views.OmitTagsAndLocks).GetMatches(SearcherFactory.GetRegex(TargetOptions)).ToList();
            var list = new List<string>();
            foreach (var match in matches)
            {
                var replacement = ReplacementText;
                var matchGroups = match.Groups.OfType<Group>().ToList();
                foreach (var placeholder in placeholders)
                {
                    // \d+ is greedy, so "$10" means group 10, not group 1 followed by "0".
                    var groupIndex = int.Parse(placeholder.Value.TrimStart('$'));
                    // A group number past the last group inserts an empty string. For example,
                    // "$5" against a regex with two groups yields "".
                    var replacementInsert = matchGroups.Count - 1 < groupIndex ? string.Empty : matchGroups[groupIndex].Value;
                    try
                    {
                        // If Remove or Insert throws, the exception is swallowed and that
                        // placeholder stays as it was in this match's string.
                        replacement = replacement.Remove(placeholder.Index, placeholder.Length).Insert(placeholder.Index, replacementInsert);
                    }
                    catch { }
                }
                list.Add(replacement);
            }
            return list;
        }
        /// <summary>
        /// Creates one search report. It passes the mode text, each side's flags and pattern, and a
        /// snapshot copy of the current rows.
        /// </summary>
        private void GenerateReport()
        {
            var args = new Soltenor.Presentation.Domain.Reports.ReportArguments(Soltenor.Presentation.Domain.Reports.ReportType.Search)
            {
                SearchArguments = new Presentation.Domain.Reports.SearchArguments()
                {
                    SearchMode = GetSearchMode(),
                    SearchSourceFlags = FlagsToString(SourceOptions),
                    SearchSourceQuery = SourceOptions.Pattern,
                    SearchTargetFlags = FlagsToString(TargetOptions),
                    SearchTargetQuery = TargetOptions.Pattern
                }
            };
            _reportManager.CreateReport(args, SearchResult.ToList());
        }
        /// <summary>
        /// Uses the same arguments as GenerateReport but hands them to CreateReportsByLanguages,
        /// which receives the same snapshot of rows.
        /// </summary>
        private void GenerateReportByLanguages()
        {
            var args = new Soltenor.Presentation.Domain.Reports.ReportArguments(Soltenor.Presentation.Domain.Reports.ReportType.Search)
            {
                SearchArguments = new Presentation.Domain.Reports.SearchArguments()
                {
                    SearchMode = GetSearchMode(),
                    SearchSourceFlags = FlagsToString(SourceOptions),
                    SearchSourceQuery = SourceOptions.Pattern,
                    SearchTargetFlags = FlagsToString(TargetOptions),
                    SearchTargetQuery = TargetOptions.Pattern
                }
            };
            _reportManager.CreateReportsByLanguages(args, SearchResult.ToList());
        }
        private bool CanCreateReport()
        {
            return SearchResult.Any();
        }
        /// <summary>
        /// Maps each known mode to its resource text. Any other value throws
        /// ArgumentOutOfRangeException into the report command that asked for it.
        /// </summary>
        private string GetSearchMode()
        {
            switch (SearchMode)
            {
                case SearchMode.SourceAndTarget:
                    return Core.Resources.Search.SourceAndTarget;
                case SearchMode.TargetNotSource:
                    return Core.Resources.Search.TargetNotSource;
                case SearchMode.SourceNotTarget:
                    return Core.Resources.Search.SourceNotTarget;
                case SearchMode.DifferentAmountInSourceAndTarget:
                    return Core.Resources.Search.DifferentAmountSourceAndTarget;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// Joins the labels of the enabled flags with ", ". With only CaseSensitive and IsRegex
        /// set, it yields the case-sensitive text, a comma, then the regex text. With no flags set,
        /// it yields an empty string.
        /// </summary>
        private static string FlagsToString(SearchOptions options)
        {
            var list = new List<string>();
            if (options.CaseSensitive) list.Add(Core.Resources.Search.CaseSensitiveOptionText);
            if (options.WholeWords) list.Add(Core.Resources.Search.WholeWordsOptionText);
            if (options.IsRegex) list.Add(Core.Resources.Search.RegularExpressionOptionText);
            if (options.PowerSyntax) list.Add(Core.Resources.Search.PowerSearchOptionText);
            return string.Join(", ", list);
        }
        /// <summary>
        /// IsBusy is set before the license check, so EnterSearch cannot start a second search
        /// meanwhile. The finally block clears it on every path, including a failed gate. Rows are
        /// cleared only after the gate passes.
        /// </summary>
        private async void Search()
        {
            IsBusy = true;
            try
            {
                if (!await PassLicenseGate()) { return; }
                SearchResult.Clear();
                // The search runs on a worker thread. The await then returns here, where the rows
                // are added and the preview is applied.
                var tusResults = await System.Threading.Tasks.Task.Run(() => Search(SearchMode, SourceOptions, TargetOptions));
                SearchResult.AddRange(tusResults);
                SetPreview();
                ReplaceAllIsEnabled = SearchResult.Any(y => y.IsEditable);
            }
            catch (ArgumentException e)
            {
                // An invalid regular expression pattern surfaces as an ArgumentException, which is
                // shown with the invalid-expression text. Any other exception is logged and
                // reported as unexpected.
                _messageService.ShowExclamationMessage(Presentation.Resources.Search.InvalidRegularExpressionTooltip + " " + e.Message );
            }
            catch (Exception ex)
            {
                CrashFileLogger.Log(ex, "SearchViewModel.Search");
                _messageService.ShowErrorMessage(Resources.ReportToolbar.UnexpectedErrorMessage);
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Gathers the translation units of all files into one list, runs the search manager over
        /// it and wraps each result in a new row view model.
        /// </summary>
        private List<SearchTuViewModel> Search(SearchMode mode, SearchOptions sourceOptions, SearchOptions targetOptions)
        {
            var tus = _fileService.GetAllFiles().SelectMany(x => x.TranslationUnits).ToList();
            return _searchManager.Search(tus, mode, sourceOptions, targetOptions)
                .Select(x => new SearchTuViewModel(x))
                .ToList();
        }
    }
}
