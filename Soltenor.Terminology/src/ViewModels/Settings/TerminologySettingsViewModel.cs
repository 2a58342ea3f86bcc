using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.AppSettings.SpecificSettings;
using Soltenor.Core.AppSettings.ViewModels;
using Soltenor.Core.Extensions;
using Soltenor.Core.Messaging;
using Soltenor.Core.Prism.Commands;
using Soltenor.DataStorage.Domain;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;
using Soltenor.Presentation.CustomControls;
using Soltenor.Presentation.UI.Controls;
using Soltenor.Presentation.UI.Notifications;
using Soltenor.Presentation.UI.Services.Interfaces;
using Soltenor.Terminology.UIInfrastructure.Interfaces;
using Soltenor.Terminology.WordForms.Services.Interfaces;
using Soltenor.Utilities.Logs;
using Soltenor.Utilities.System;

namespace Soltenor.Terminology.ViewModels.Settings
{
    [Export]
    public class TerminologySettingsViewModel : BaseSettingsViewModel
    {
        private readonly IWindowService _windowService;
        private readonly IDialogService _dialogService;
        private readonly IWordFormsService _wordFormsService;
        private readonly IConfigSettings _configSettings;
        private readonly IMessageService _messageService;
        private readonly INotificationService _notificationService;
        private readonly ISystemUtils _systemUtils;
        private readonly ILogger _logger;

        // Single stable id under which a WordForms-fallback notice accumulates.
        private const string WordFormsStorageNotificationKey = "wordforms-storage";

        private string _storagePath;
        private string _inFlightPath;

        // Guards the in-flight path and the already-opened check in SetStorage.
        private readonly object _setStorageGuard = new object();

        // Set while the dropdown is being rebuilt programmatically, so that the
        // SelectedWordFormsDatabase binding updates do not re-enter the load logic.
        private bool _suppressSelectionChange;

        private WordFormsDatabaseItem _selectedWordFormsDatabase;
        public WordFormsDatabaseItem SelectedWordFormsDatabase
        {
            get { return _selectedWordFormsDatabase; }
            set
            {
                if (_selectedWordFormsDatabase == value)
                    return;

                _selectedWordFormsDatabase = value;
                OnPropertyChanged(nameof(SelectedWordFormsDatabase));

                if (!_suppressSelectionChange)
                    SelectDatabase(value);
            }
        }

        public override BaseSettings Settings
        {
            get { return _settingsService.Settings.Terminology; }
        }

        public TerminologyListViewModel TerminologyListViewModel { get; set; }

        public override string HeaderInfo
        {
            get { return Soltenor.Core.Resources.Terminology.TerminologySettingsTabHeader; }
        }

        public string WordFormsPath
        {
            get
            {
                string stored = _settingsService.Settings.Terminology.WordFormsPath.Value;
                // The stored value is resolved only when it is non-empty. An empty setting is
                // returned as stored, not as the default path.
                return string.IsNullOrEmpty(stored) ? stored : ResolveFromStorage(stored);
            }
            private set
            {
                // The setter takes an absolute path and stores its normalised form, so reads and
                // writes are not symmetric.
                _settingsService.Settings.Terminology.WordFormsPath.Value =
                    NormalizeForStorage(value);
                OnPropertyChanged(nameof(WordFormsPath));
            }
        }

        // True when the opened DB is not the DB the configured setting points to:
        // the configured DB could not be used, so the session opened the default one
        // instead. False once the user picks or creates a DB of their own.
        public bool IsWordFormsStorageFallback
        {
            get
            {
                string configured = _settingsService.Settings.Terminology.WordFormsPath.Value;
                if (string.IsNullOrEmpty(configured))
                    return false;

                string configuredResolved = ResolveFromStorage(configured);
                string openedPath = _wordFormsService.GetCurrentStorage()?.StoragePath;
                // There is no fallback before any storage is open. The configured and opened paths
                // are compared ignoring case, as Windows paths are.
                return !string.IsNullOrEmpty(openedPath)
                    && !string.Equals(configuredResolved, openedPath, StringComparison.OrdinalIgnoreCase);
            }
        }

        // Explains the fallback: the configured database is either missing or present but
        // unusable, and names the database that is in use instead.
        public string WordFormsFallbackMessage
        {
            get
            {
                string openedPath = _wordFormsService.GetCurrentStorage()?.StoragePath;
                string configured = _settingsService.Settings.Terminology.WordFormsPath.Value;
                string configuredResolved = string.IsNullOrEmpty(configured)
                    ? null
                    : ResolveFromStorage(configured);

                // The "not found" wording is used when the configured file is missing, and the
                // "unusable" wording when it exists.
                return string.IsNullOrEmpty(configuredResolved) || !File.Exists(configuredResolved)
                    ? string.Format(Terminology.Resources.WordForms.WordFormsDatabaseNotFoundUsingDefault,
                        FormatDbForMessage(configuredResolved), FormatDbForMessage(openedPath))
                    : string.Format(Terminology.Resources.WordForms.WordFormsDatabaseEmptyUsingDefault,
                        FormatDbForMessage(configuredResolved), FormatDbForMessage(openedPath));
            }
        }

        /// <summary>
        /// The default Word Forms database, all .vforms databases found in its folder,
        /// the configured database itself if it is not among them, plus a
        /// "Create a new database..." action item.
        /// </summary>
        public ObservableCollection<WordFormsDatabaseItem> WordFormsDatabases { get; }
            = new ObservableCollection<WordFormsDatabaseItem>();

        [ImportingConstructor]
        public TerminologySettingsViewModel(IAppSettingsService settingsService,
                                            IWindowService windowService,
                                            IDialogService dialogService,
                                            IWordFormsService wordFormsService,
                                            IConfigSettings configSettings,
                                            TerminologyListViewModel terminologyListViewModel,
                                            IMessageService messageService,
                                            INotificationService notificationService,
                                            ISystemUtils systemUtils,
                                            IEventBus eventBus, ILogger logger)
            : base(settingsService, eventBus)
        {
            TerminologyListViewModel = terminologyListViewModel;
            _windowService = windowService;
            _dialogService = dialogService;
            _wordFormsService = wordFormsService;
            _configSettings = configSettings;
            _messageService = messageService;
            _notificationService = notificationService;
            _systemUtils = systemUtils;
            _logger = logger;

            InitializeTerms();
            InitializeCommands();
            // The subscription is never removed, and the view model is a MEF export that lives as
            // long as its container.
            TerminologyListViewModel.TermsUpdated += UpdateTerms;
        }

        private void InitializeCommands()
        {
            EditWordForms = new RelayCommand(DoEditWordForms);
            LoadWordForms = new RelayCommand(DoLoadWordForms);
            SetDefaultWordForms = new RelayCommand(DoSetDefaultWordForms);
            OpenWordFormsFolder = new RelayCommand(DoOpenWordFormsFolder);
            RefreshWordFormsDatabases = new RelayCommand(RefreshDatabasesList);
            CreateWordForms = new RelayCommand(DoCreateWordForms);
        }

        protected override void OnSettingsChanged()
        {
            InitializeTerms();
            OnPropertyChanged(nameof(Settings));
        }

        private void InitializeTerms()
        {
            TerminologyListViewModel.Terms =
                new RangeObservableCollection<TermViewModel>(
                    _settingsService.Settings.Terminology.Terms.Value.Select(CreateTermViewModel));

            // The startup load uses userInitiated false, so problems are logged and posted as
            // notices rather than shown as popups during settings load.
            SetStorage(ResolveEffectiveWordFormsPath(), userInitiated: false);
            OnPropertyChanged(nameof(WordFormsPath));
            OnPropertyChanged(nameof(IsWordFormsStorageFallback));
            OnPropertyChanged(nameof(WordFormsFallbackMessage));
            RefreshDatabasesList();
        }

        /// <summary>
        /// The configured Word Forms database that should be loaded at start, or the default
        /// database if none is configured.
        /// <para>
        /// A configured path that carries the default database's file name but lies elsewhere,
        /// or a path inside another local user's profile (settings copied between machines),
        /// is replaced by the default path.
        /// </para>
        /// </summary>
        private string ResolveEffectiveWordFormsPath()
        {
            string defaultPath = _configSettings.Paths.TerminologyStorageDefaultPath;
            // A null or empty stored value resolves to the default path. That means the empty
            // check below only applies when the configuration itself has no default.
            string resolved = ResolveFromStorage(_settingsService.Settings.Terminology.WordFormsPath.Value);

            if (string.IsNullOrEmpty(resolved))
                return defaultPath;

            string defaultFileName = Path.GetFileName(defaultPath);
            // Example: "D:\old\x.vforms", where the default is "C:\...\Terminology\x.vforms". The
            // file names match but the folders differ, so the default path is used.
            if (string.Equals(Path.GetFileName(resolved), defaultFileName, StringComparison.OrdinalIgnoreCase)
                && !string.Equals(resolved, defaultPath, StringComparison.OrdinalIgnoreCase))
            {
                return defaultPath;
            }

            // Example: with the current profile "C:\Users\ann", the path "C:\Users\bob\db.vforms"
            // counts as foreign, but "C:\Users\ann\db.vforms" does not.
            if (IsForeignLocalUserPath(resolved))
                return defaultPath;

            return resolved;
        }

        /// <summary>
        /// Stored form for a resolved absolute path: the default database path collapses to
        /// the null marker, and any other database that lives in the default database's folder
        /// is stored by file name only (so the value can move between machines), while
        /// paths elsewhere are stored in full.
        /// </summary>
        private string NormalizeForStorage(string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath))
                return null;

            string defaultPath = _configSettings.Paths.TerminologyStorageDefaultPath;
            // The default path is stored as null. ResolveFromStorage maps null back to the
            // default, so the stored value follows the configured default if it moves.
            if (string.Equals(fullPath, defaultPath, StringComparison.OrdinalIgnoreCase))
                return null;

            string defaultFolder = SafeGetDirectoryName(defaultPath);
            string pathFolder = SafeGetDirectoryName(fullPath);
            bool isInDefaultFolder = !string.IsNullOrEmpty(defaultFolder)
                && string.Equals(pathFolder, defaultFolder, StringComparison.OrdinalIgnoreCase);

            // Example: "C:\...\Terminology\mine.vforms" is stored as "mine.vforms", and
            // "E:\db\mine.vforms" is stored in full.
            return isInDefaultFolder ? Path.GetFileName(fullPath) : fullPath;
        }

        /// <summary>
        /// Resolves a stored setting value to an absolute path: relative (file name only)
        /// entries are placed next to the default database, absolute entries are used as is.
        /// </summary>
        private string ResolveFromStorage(string stored)
        {
            string defaultPath = _configSettings.Paths.TerminologyStorageDefaultPath;
            if (string.IsNullOrEmpty(stored))
                return defaultPath;

            if (!Path.IsPathRooted(stored))
            {
                string defaultFolder = SafeGetDirectoryName(defaultPath);
                // If the default has no usable folder, a bare file name is returned unchanged. It
                // is then a relative path, resolved against the process working directory by later
                // file calls.
                return string.IsNullOrEmpty(defaultFolder) ? stored : Path.Combine(defaultFolder, stored);
            }

            return stored;
        }

        /// <summary>
        /// Folder of the given path, or null for an invalid path.
        /// </summary>
        private static string SafeGetDirectoryName(string path)
        {
            try
            {
                return Path.GetDirectoryName(path);
            }
            catch (Exception)
            {
                // Path.GetDirectoryName throws for malformed input; callers want a null
                // sentinel rather than a re-thrown exception.
                return null;
            }
        }

        /// <summary>
        /// True when the path starts with another LOCAL user profile's root.
        /// </summary>
        private static bool IsForeignLocalUserPath(string path)
        {
            try
            {
                string currentProfile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                if (string.IsNullOrEmpty(currentProfile))
                    return false;

                string usersRoot = Path.GetDirectoryName(currentProfile);
                if (string.IsNullOrEmpty(usersRoot))
                    return false;

                char sep = Path.DirectorySeparatorChar;
                // The separator is appended so a sibling profile whose name starts with the
                // current one, such as "ann2" next to "ann", is not mistaken for the current
                // profile.
                return path.StartsWith(usersRoot + sep, StringComparison.OrdinalIgnoreCase)
                    && !path.StartsWith(currentProfile + sep, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private TermViewModel CreateTermViewModel(Term term)
        {
            var termViewModel = new TermViewModel(term);
            // Every edit to any term rewrites the whole persisted list. Terms flagged invalid are
            // dropped on each write.
            termViewModel.PropertyChanged += (o, e) => UpdateTerms();
            return termViewModel;
        }

        /// <summary>
        /// Records a newly configured Word Forms database path and updates the settings value.
        /// </summary>
        private void AssignWordFormsPath(string newPath)
        {
            _storagePath = newPath;
            if (!string.Equals(ResolveFromStorage(_settingsService.Settings.Terminology.WordFormsPath.Value),
                               newPath, StringComparison.OrdinalIgnoreCase))
            {
                WordFormsPath = newPath;
            }
        }

        /// <summary>
        /// Message shown when the configured Word Forms database wasn't used: names the
        /// configured database (missing, or present but unusable) and the file that is in
        /// use instead, with the file names emboldened.
        /// </summary>
        private string BuildFallbackMessage(string configuredPath, string openedPath)
        {
            return string.Format(
                !string.IsNullOrEmpty(configuredPath) && File.Exists(configuredPath)
                    ? Terminology.Resources.Messages.WordFormsDbEmptyLocationChanged
                    : Terminology.Resources.Messages.WordFormsDbNotFoundLocationChanged,
                FormatDbForMessage(configuredPath),
                FormatDbForMessage(openedPath));
        }

        /// <summary>
        /// Path as displayed: relative to the default terminology folder when the database
        /// sits there, absolute otherwise.
        /// </summary>
        private string DisplayDbPath(string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath))
                return fullPath;

            string defaultFolder = SafeGetDirectoryName(
                _configSettings.Paths.TerminologyStorageDefaultPath);
            string pathFolder = SafeGetDirectoryName(fullPath);

            return !string.IsNullOrEmpty(defaultFolder)
                && string.Equals(pathFolder, defaultFolder, StringComparison.OrdinalIgnoreCase)
                ? Path.GetFileName(fullPath)
                : fullPath;
        }

        /// <summary>
        /// Path as embedded in fallback messages: relative display form with the file NAME
        /// emboldened via <see cref="BoldText"/>'s inline markup.
        /// </summary>
        private string FormatDbForMessage(string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath))
                return fullPath;

            string fileName = Path.GetFileName(fullPath);
            string display = DisplayDbPath(fullPath);
            string mark = BoldText.Marker.ToString();
            // Example: "mine.vforms" becomes the file name wrapped in markers. "E:\db\mine.vforms"
            // keeps "E:\db\" plain and marks only the file name.
            if (string.Equals(display, fileName, StringComparison.Ordinal))
                return mark + fileName + mark;

            // Embolden the file name within the path (the folder prefix is absolute when
            // the path is not in the default folder); otherwise show the path unmarked.
            int index = display.LastIndexOf(fileName, StringComparison.OrdinalIgnoreCase);
            return index < 0
                ? display
                : display.Substring(0, index) + mark + fileName + mark + display.Substring(index + fileName.Length);
        }

        /// <summary>
        /// Formatting message text for plain-text destinations (the log, message boxes):
        /// removes the inline markup markers.
        /// </summary>
        private static string StripMarkup(string text)
        {
            return string.IsNullOrEmpty(text) ? text : text.Replace(BoldText.Marker.ToString(), string.Empty);
        }

        /// <summary>
        /// Called when the user explicitly picks or creates a Word Forms database file
        /// (<c>userInitiated = true</c>) or on the initial settings load from persisted
        /// state (<c>userInitiated = false</c>). The background caller does not show popups
        /// for non-critical problems; they are logged instead.
        /// </summary>
        private async void SetStorage(string path, bool userInitiated = true)
        {
            // Checks and claims are taken under the same lock, so two calls for one path cannot
            // both start an open. A call for the path already being opened is dropped, and one for
            // the live path only refreshes. Path comparison here is ordinal and case-sensitive,
            // unlike the case-insensitive checks elsewhere.
            bool alreadyOpen = false;
            lock (_setStorageGuard)
            {
                if (string.IsNullOrEmpty(path) || path.Equals(_inFlightPath))
                    return;

                if (path.Equals(_storagePath))
                    alreadyOpen = true;
                else
                    _inFlightPath = path;
            }

            if (alreadyOpen)
            {
                // The storage is already opened at this path: only refresh the bound state.
                OnPropertyChanged(nameof(WordFormsPath));
                OnPropertyChanged(nameof(IsWordFormsStorageFallback));
                OnPropertyChanged(nameof(WordFormsFallbackMessage));
                RefreshDatabasesList();
                // The already-opened database wins at this path; a fallback notice that accumulated
                // while it was missing must not outlive this resolution.
                if (!IsWordFormsStorageFallback)
                    _notificationService.Clear(WordFormsStorageNotificationKey);
                return;
            }

            TerminologyListViewModel.IsShowProgressRing = true;

            try
            {
                 // This is async void, so an exception that escapes is not seen by the caller.
                 // That is why everything after the claim sits in try/catch/finally, and why the
                 // finally always releases _inFlightPath.
                 SetStorageResult result;

                 if (!userInitiated)
                 {
                     // Startup: when the configured database does not exist, the default
                     // database is opened instead on a background thread; the configured
                     // setting itself is left as it is.
                     string configuredDefaultPath = _configSettings.Paths.TerminologyStorageDefaultPath;
                     // The default path counts as existing even when the file is absent, because
                     // the service is asked to open it directly. Only a configured non-default
                     // path that is missing on disk leads to the silent startup fallback.
                     bool pathExists = path.Equals(configuredDefaultPath, StringComparison.InvariantCultureIgnoreCase)
                                       || File.Exists(path);

                     if (!pathExists)
                     {
                         // The startup fallback returns before AssignWordFormsPath runs, so the
                         // persisted setting still names the missing database.
                         // IsWordFormsStorageFallback then reads true until the user picks another
                         // database.
                         result = await Task.Run(() => _wordFormsService.SetStorage(configuredDefaultPath));
                         if (result.IsStorageSet)
                         {
                             // Track which path is the live one; the persisted value stays.
                             _storagePath = result.StoragePath;
                             string warning = BuildFallbackMessage(path, result.StoragePath);
                             // The log and popup path gets the text with markers stripped. The
                             // notification list gets the marked text so BoldText can embolden the
                             // file names.
                             NotifyStorageProblem(userInitiated, StripMarkup(warning), false);
                             // Persistent notification list: survives until the user resolves or clears it.
                             _notificationService.Notify(WordFormsStorageNotificationKey, NotificationSeverity.Warning, warning);
                             return;
                         }

                         NotifyStorageProblem(userInitiated, Terminology.Resources.Messages.StorageLoadedFailed, true);
                         return;
                     }
                 }

                 // The service open runs on a worker thread. Everything after the await continues
                 // on the captured context, so property-change and collection updates happen where
                 // the UI expects them.
                 result = await Task.Run(() => _wordFormsService.SetStorage(path));
                TerminologyListViewModel.IsShowProgressRing = false;
                 if (result.IsStorageSet)
                 {
                     // The path the service reports is recorded, and it can differ from the one
                     // requested. The setting is only rewritten when its resolved form differs,
                     // which avoids a needless settings change.
                     AssignWordFormsPath(result.StoragePath);
                     // A clean open at the requested location supersedes any standing fallback
                     // notice. An open at a changed location keeps it and re-posts it below.
                     if (!result.IsLocationChanged)
                         _notificationService.Clear(WordFormsStorageNotificationKey);
                 }
                 else if (result.IsLocationChanged)
                 {
                     NotifyStorageProblem(userInitiated, $"{Terminology.Resources.Messages.CantSaveIntoSpecifiedFile}{_configSettings.Paths.TerminologyStorageDefaultPath}", false);
                 }
                 else if (result.ShareAccessDenied)
                 {
                     NotifyStorageProblem(userInitiated, Terminology.Resources.Messages.CannotShareWordForms, false);
                 }
                 else
                 {
                     NotifyStorageProblem(userInitiated, Terminology.Resources.Messages.StorageLoadedFailed, true);
                 }

                 // A corrupt database is recovered with a backup and a fresh empty file,
                 // so the user is told the file was reset and where the backup went.
                 if (result.IsStorageSet && result.IsRecoveredFromCorruption)
                 {
                     CrashFileLogger.LogInfo($"[TerminologySettings] WordForms recovery: backup='{result.CorruptedBackupPath}'");
                     string recoveredMessage = string.Format(Terminology.Resources.Messages.WordFormsRecoveredFromCorruption, result.CorruptedBackupPath ?? "<unknown>");
                     NotifyStorageProblem(userInitiated, recoveredMessage, false);
                 }

                 // Fall back to the default database when the requested one could not be opened.
                 if (!result.IsStorageSet)
                 {
                     var defaultPath = _configSettings.Paths.TerminologyStorageDefaultPath;
                     // If the request was for the default path itself, nothing further is tried
                     // after a failure. This stops a second attempt on the same file.
                     if (!path.Equals(defaultPath, StringComparison.InvariantCultureIgnoreCase))
                     {
                         var defaulted = await Task.Run(() => _wordFormsService.SetStorage(defaultPath));
                         if (defaulted.IsStorageSet)
                         {
                             _storagePath = defaulted.StoragePath;
                             string warning = BuildFallbackMessage(path, defaulted.StoragePath);
                             NotifyStorageProblem(userInitiated, StripMarkup(warning), false);
                             _notificationService.Notify(WordFormsStorageNotificationKey, NotificationSeverity.Warning, warning);
                             return;
                         }
                     }
                 }
                 else if (result.IsLocationChanged)
                 {
                     // Opened, but not at the path the user asked for -> persistent entry;
                     // cleared the moment the user explicitly selects or opens a database.
                     string warning = string.Format(Terminology.Resources.Messages.StorageLocationChanged, path, result.StoragePath);
                     NotifyStorageProblem(userInitiated, warning, false);
                     _notificationService.Notify(WordFormsStorageNotificationKey, NotificationSeverity.Warning, warning);
                 }
             }
             catch (Exception ex)
             {
                 _logger.Error(ex);
                 NotifyStorageProblem(userInitiated, Terminology.Resources.Messages.StorageLoadedFailed, true);
             }
             finally
             {
                 TerminologyListViewModel.IsShowProgressRing = false;
                 OnPropertyChanged(nameof(WordFormsPath));
                 OnPropertyChanged(nameof(IsWordFormsStorageFallback));
                 OnPropertyChanged(nameof(WordFormsFallbackMessage));
                 RefreshDatabasesList();

                 lock (_setStorageGuard)
                 {
                     // The slot is released only if it still holds this call's path, so a later
                     // call's claim is not cleared.
                     if (path.Equals(_inFlightPath))
                         _inFlightPath = null;
                 }
             }
        }

        /// <summary>
        /// Surfaces storage-problem messages based on the origin of the call:
        /// user-initiated (Load from file, Create new) shows a modal popup;
        /// background/automatic (startup restore) only writes to the log.
        /// </summary>
        private void NotifyStorageProblem(bool userInitiated, string message, bool isError)
        {
            if (!userInitiated)
            {
                if (isError)
                    CrashFileLogger.Log(new InvalidOperationException("Background storage error: " + message), "TerminologySettingsViewModel.SetStorage.Background");
                else
                    CrashFileLogger.LogInfo("[TerminologySettings] Background storage notice: " + message);
                return;
            }

            if (isError)
                _messageService.ShowErrorMessage(message);
            else
                _messageService.ShowInformationMessage(message);
        }

        /// <summary>
        /// Persists the valid terms of the list to the settings.
        /// </summary>
        private void UpdateTerms()
        {
            _settingsService.Settings.Terminology.Terms.Value =
                TerminologyListViewModel.Terms
                    .Select(x => x.Term)
                    .Where(x => !x.IsInvalid)
                    .ToList();
        }

        public ICommand EditWordForms { get; private set; }
        private void DoEditWordForms()
        {
            _windowService.ShowWordFormsEditor();
        }

        public ICommand LoadWordForms { get; private set; }
        private void DoLoadWordForms()
        {
            IFileDialog openWordFormsDialog = _dialogService.GetOpenWordFormsDialog();
            try
            {
                // Any dialog failure is logged and treated as a cancel, so no open is attempted.
                if (!openWordFormsDialog.ShowDialog())
                    return;
            }
            catch (Exception ex)
            {
                Soltenor.Utilities.Logs.CrashFileLogger.Log(ex, "TerminologySettingsViewModel.DoLoadWordForms.ShowDialog");
                return;
            }

            SetStorage(openWordFormsDialog.FileName);
        }

        public ICommand SetDefaultWordForms { get; private set; }
        private void DoSetDefaultWordForms()
        {
            string defaultPath = _configSettings.Paths.TerminologyStorageDefaultPath;
            // The setting is written before opening, so it normalises to the null marker right
            // away, whatever the open yields.
            WordFormsPath = defaultPath;
            SetStorage(defaultPath);
            // Explicitly choosing the default database supersedes a standing fallback notice.
            _notificationService.Clear(WordFormsStorageNotificationKey);
            OnPropertyChanged(nameof(WordFormsPath));
            OnPropertyChanged(nameof(IsWordFormsStorageFallback));
            OnPropertyChanged(nameof(WordFormsFallbackMessage));
        }

        public ICommand OpenWordFormsFolder { get; private set; }
        private void DoOpenWordFormsFolder()
        {
            // The configured DB may be missing -- open the actually-loaded DB's folder
            // (with the file selected) before the default path.
            string loadedDbPath = _wordFormsService.GetCurrentStorage()?.StoragePath;
            string filePath = string.IsNullOrEmpty(loadedDbPath)
                ? _configSettings.Paths.TerminologyStorageDefaultPath
                : loadedDbPath;

            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                // When the file exists it is selected in Explorer. Otherwise the folder is opened,
                // if it exists, and nothing happens if neither exists.
                _systemUtils.Process.Start(new ProcessStartInfo("explorer.exe", "/select,\"" + filePath + "\""));
                return;
            }

            string folder = SafeGetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
                _systemUtils.Process.Start(folder);
        }

        public ICommand CreateWordForms { get; private set; }
        private void DoCreateWordForms()
        {
            string defaultFolder = SafeGetDirectoryName(_configSettings.Paths.TerminologyStorageDefaultPath);
            // The save dialog starts in the default folder, so a new database normally lands where
            // NormalizeForStorage can store it by file name only.
            IFileDialog saveFileDialog = _dialogService.GetSaveWordFormsDialog(null, defaultFolder);
            try
            {
                if (!saveFileDialog.ShowDialog())
                    return;
            }
            catch (Exception ex)
            {
                Soltenor.Utilities.Logs.CrashFileLogger.Log(ex, "TerminologySettingsViewModel.DoCreateWordForms.ShowDialog");
                return;
            }

            SetStorage(saveFileDialog.FileName);
        }

        public ICommand RefreshWordFormsDatabases { get; private set; }

        private void RefreshDatabasesList()
        {
            // While this flag is set, the assignments to SelectedWordFormsDatabase below do not
            // call SelectDatabase. Clearing the list and reselecting therefore cannot trigger a
            // load. The finally resets the flag even if enumeration or adding throws.
            _suppressSelectionChange = true;
            try
            {
                WordFormsDatabases.Clear();

                string defaultPath = _configSettings.Paths.TerminologyStorageDefaultPath;
                // The default entry is always first and always present, even when its file does
                // not exist yet. Its availability flag carries File.Exists.
                WordFormsDatabases.Add(new WordFormsDatabaseItem(
                    defaultPath,
                    Terminology.Resources.WordForms.NullValueDatabasePath,
                    true,
                    File.Exists(defaultPath),
                    false));

                string defaultFolder = SafeGetDirectoryName(defaultPath);
                if (!string.IsNullOrEmpty(defaultFolder) && Directory.Exists(defaultFolder))
                {
                    // Files matching the default path are skipped because the fixed entry above
                    // already represents them. The rest are sorted by file name, ignoring case.
                    foreach (string file in SafeEnumerateWordFormsFiles(defaultFolder)
                        .Where(f => !string.Equals(f, defaultPath, StringComparison.OrdinalIgnoreCase))
                        .OrderBy(Path.GetFileName, StringComparer.CurrentCultureIgnoreCase))
                    {
                        WordFormsDatabases.Add(new WordFormsDatabaseItem(file, Path.GetFileName(file), false, true, false));
                    }
                }

                // Ensure the currently configured database (wherever it lives) is selectable.
                string configured = _settingsService.Settings.Terminology.WordFormsPath.Value;
                string configuredResolved = string.IsNullOrEmpty(configured)
                    ? defaultPath
                    : ResolveFromStorage(configured);

                // If no listed entry matches the configured path, for example a database outside
                // the default folder or a missing one, an extra entry is added so the dropdown can
                // still show the current choice.
                WordFormsDatabaseItem selection = WordFormsDatabases.FirstOrDefault(
                    i => string.Equals(i.Path, configuredResolved, StringComparison.OrdinalIgnoreCase));
                if (selection == null)
                {
                    // A configured DB that wasn't found gets a "not found" suffix,
                    // distinguishing it from the real default entry.
                    bool exists = File.Exists(configuredResolved);
                    // Match the primary display form (filename within the default folder);
                    // absolute path otherwise.
                    string configuredDisplay = DisplayDbPath(configuredResolved);
                    if (!exists)
                        configuredDisplay += Terminology.Resources.WordForms.DatabaseNotFoundSuffix;

                    selection = new WordFormsDatabaseItem(configuredResolved, configuredDisplay, false, exists, false);
                    WordFormsDatabases.Add(selection);
                }

                // The create action goes last and has a null Path. SelectDatabase recognises it by
                // IsCreateAction, not by its path.
                WordFormsDatabases.Add(new WordFormsDatabaseItem(null, Terminology.Resources.WordForms.CreateDatabaseItem, false, true, true));

                SelectedWordFormsDatabase = selection;
            }
            finally
            {
                _suppressSelectionChange = false;
            }
        }

        private static IEnumerable<string> SafeEnumerateWordFormsFiles(string folder)
        {
            try
            {
                // EnumerateFiles is lazy, so errors raised while iterating happen in the caller's
                // loop rather than inside this try. Only errors thrown when the enumeration starts
                // are caught here.
                return Directory.EnumerateFiles(folder, "*.vforms");
            }
            catch (Exception ex)
            {
                Soltenor.Utilities.Logs.CrashFileLogger.Log(ex, "TerminologySettingsViewModel.SafeEnumerateWordFormsFiles");
                return Enumerable.Empty<string>();
            }
        }

        private void SelectDatabase(WordFormsDatabaseItem item)
        {
            if (item == null)
                return;

            if (item.IsCreateAction)
            {
                // Opening a modal save dialog synchronously inside this setter would be
                // reentrant with the dropdown's selection change, so it is dispatched.
                // The abandoned selection is restored by the refresh that follows the dialog.
                System.Windows.Application.Current?.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        DoCreateWordForms();
                        // The refresh runs whether the dialog was cancelled or confirmed. After a
                        // cancel it reselects the configured entry in place of the create item.
                        RefreshDatabasesList();
                    }),
                    System.Windows.Threading.DispatcherPriority.Background);
                return;
            }

            // The default item resolves through configuration instead of item.Path, and
            // re-selecting the live database does nothing.
            string targetPath = item.IsDefault
                ? _configSettings.Paths.TerminologyStorageDefaultPath
                : item.Path;

            if (string.Equals(targetPath, _storagePath, StringComparison.OrdinalIgnoreCase))
                return;

            if (item.IsDefault)
                DoSetDefaultWordForms();
            else
                SetStorage(targetPath);
        }
    }
}
