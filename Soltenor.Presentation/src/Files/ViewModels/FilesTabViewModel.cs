/*
 * View model for the files tab. It holds the bound list of files and the commands that add,
 * remove, protect and re-language them. File additions, removals and clears arrive as event-bus
 * messages, possibly off the UI thread. They are buffered in two locked pending lists and applied
 * to Files on the UI thread, either by a delayed incremental flush that follows additions or by
 * FilesListChangedMessage, which also re-sorts by FullName. The commands call the file service and
 * never edit Files themselves. IsShowProgressRing and CanAddFiles gate the UI while those calls
 * run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using CommonServiceLocator;
using Soltenor.CloudIntegration;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Extensions;
using Soltenor.Core.Messages.Files;
using Soltenor.Core.Messages.Languages;
using Soltenor.Core.Messages.Settings;
using Soltenor.Core.Messaging;
using Soltenor.Core.Mvvm;
using Soltenor.Core.Prism.Commands;
using Soltenor.Presentation.Languages;
using Soltenor.Presentation.Languages.Interfaces;
using Soltenor.Presentation.Languages.Views;
using Soltenor.Presentation.UI.Services.Interfaces;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.Logs;

namespace Soltenor.Presentation.Files.ViewModels
{
    [Export]
    public sealed class FilesTabViewModel : ViewModelBase
    {
        private readonly IEventBus _eventBus;
        private readonly IDialogService _dialogService;
        private readonly IBlFileService _blFileService;
        private readonly IMessageService _messageService;
        private readonly IWindowViewService _windowViewService;
        private readonly ILanguageHistoryService _languageHistoryService;

        /// <summary>
        /// Set by FilesClearMessage and read only under _lockRemoved. When flushed, the whole Files
        /// collection is replaced with an empty one instead of removing items one by one.
        /// </summary>
        private bool _clearAllFiles;
        /// <summary>
        /// Kept in a field so it can be detached from the old collection and attached to each
        /// replacement when Files is swapped during sorting or clearing. Without this,
        /// IsFileListEmpty and AllProtected would stop being raised for the new collection.
        /// </summary>
        private NotifyCollectionChangedEventHandler _filesCollectionChangedHandler;

        private bool _isShowProgressRing;
        private ObservableCollection<IBlFile> _files;
        private ObservableCollection<LanguagePair> _recentLanguages;
        private bool _canAddFiles;
        /// <summary>
        /// Works as a flag through Interlocked: 1 while a delayed flush is queued, 0 otherwise. It
        /// is an int because Interlocked.CompareExchange has no bool overload.
        /// </summary>
        private int _incrementalFlushScheduled;
        /// <summary>
        /// Set when an incremental flush changed Files. The next FilesListChangedMessage then
        /// re-sorts even if nothing is left to flush.
        /// </summary>
        private bool _needsSort;

        /// <summary>
        /// Filled by bus handlers on any thread and drained on the UI thread by FlushPendingFiles.
        /// Each list is guarded only by its own lock object.
        /// </summary>
        private readonly List<IBlFile> _pendingAddedItems = new List<IBlFile>();
        private readonly List<IBlFile> _pendingRemovedItems = new List<IBlFile>();
        private readonly object _lockAdded = new object();
        private readonly object _lockRemoved = new object();

        public ICommand AddFileCommand { get; private set; }

        public ICommand AddFolderCommand { get; private set; }

        public ICommand ConnectToCloudCommand { get; private set; }

        public ICommand RemoveFilesCommand { get; private set; }

        public ICommand RemoveAllFilesCommand { get; private set; }

        public ICommand ShowErrorCommand { get; private set; }

        public ICommand OpenInViewerCommand { get; private set; }

        public ICommand ChangeLanguageCommand { get; private set; }

        public ICommand SelectAndChangeLanguageCommand { get; private set; }

        public ICommand ProtectFilesCommand { get; private set; }

        public ICommand ProtectAllFilesCommand { get; private set; }

        public string HeaderInfo => Resources.Main.FilesHeader;

        public bool IsShowProgressRing
        {
            get { return _isShowProgressRing; }

            set
            {
                // SetProperty returns true only when the value actually changed, so the dependent
                // properties are raised only then.
                if (SetProperty(ref _isShowProgressRing, value))
                {
                    OnPropertyChanged(nameof(IsFileListEmpty));
                    OnPropertyChanged(nameof(IsFilesGridEnabled));
                }
            }
        }

        public bool IsFilesGridEnabled => !IsShowProgressRing;

        public bool IsFileListEmpty
        {
            get
            {
                // While the progress ring shows, the list is not reported empty, so an empty-list
                // placeholder and the ring are never both true.
                return !Files.Any() && !IsShowProgressRing;
            }
        }

        public ObservableCollection<IBlFile> Files
        {
            get { return _files; }
            set { SetProperty(ref _files, value); }
        }

        public ObservableCollection<IBlFile> SelectedFiles { get; set; }

        public ObservableCollection<LanguagePair> RecentLanguages
        {
            get { return _recentLanguages; }
            set { SetProperty(ref _recentLanguages, value); }
        }

        /// <summary>
        /// Tri-state summary: null when protected and unprotected files are mixed, otherwise
        /// whether all are protected. An empty list yields true, because All over no items is true.
        /// Example: three files with one protected gives null.
        /// </summary>
        public bool? AllProtected
        {
            get
            {
                if (Files.Any(x => x.IsProtected) && Files.Any(x => !x.IsProtected))
                {
                    return null;
                }

                return Files.All(x => x.IsProtected);
            }
        }

        public bool CanAddFiles
        {
            get 
            {
                return _canAddFiles; 
            }
            set
            {
                SetProperty(ref _canAddFiles, value);
            }
        }

        [ImportingConstructor]
        public FilesTabViewModel(IEventBus eventBus, IDialogService dialogService,
            IBlFileService blFileService, IMessageService messageService, IWindowViewService windowViewService, ILanguageHistoryService languageHistoryService)
        {
            _eventBus = eventBus;
            _dialogService = dialogService;
            _blFileService = blFileService;
            _messageService = messageService;
            _windowViewService = windowViewService;
            _languageHistoryService = languageHistoryService;

            _filesCollectionChangedHandler = (sender, args) =>
            {
                OnPropertyChanged(nameof(IsFileListEmpty));
                OnPropertyChanged(nameof(AllProtected));
            };

            Files = new ObservableCollection<IBlFile>();
            Files.CollectionChanged += _filesCollectionChangedHandler;

            CanAddFiles = true;

            // Additions are buffered and start a delayed flush. Removals below are only buffered
            // and are applied at the next flush caused by an addition or by
            // FilesListChangedMessage.
            eventBus.Subscribe<FileAddedMessage>(this, (x) =>
            {
                lock (_lockAdded)
                {
                    _pendingAddedItems.Add(x.File);
                }

                ScheduleIncrementalFlush();
            });

            eventBus.Subscribe<FileRemovedMessage>(this, (x) =>
            {
                lock (_lockRemoved)
                {
                    _pendingRemovedItems.Add(x.File);
                }
            });

            // Clearing discards additions and removals queued before it. Additions arriving after
            // the clear stay queued and land in the new empty collection at the next flush.
            eventBus.Subscribe<FilesClearMessage>(this, (x) =>
            {
                lock (_lockAdded)
                {
                    _pendingAddedItems.Clear();
                }

                lock (_lockRemoved)
                {
                    _pendingRemovedItems.Clear();
                    _clearAllFiles = true;
                }
            });

            eventBus.SubscribeOnUIThread<FilesListChangedMessage>(this, (x) => ReloadFilesView());

            SelectedFiles = new ObservableCollection<IBlFile>();
            ReloadRecentLanguages();

            InitializeCommands();
        }

        /// <summary>
        /// CompareExchange moves the flag from 0 to 1 only for the first caller. Later calls return
        /// at once, so a burst of additions shares one flush. Example: 200 FileAddedMessages within
        /// 500 ms produce one Task.Delay and one dispatcher call.
        /// </summary>
        private void ScheduleIncrementalFlush()
        {
            if (Interlocked.CompareExchange(ref _incrementalFlushScheduled, 1, 0) != 0)
            {
                return;
            }

            // The continuation runs on the thread pool, so the flush is marshalled to the
            // dispatcher, because Files is bound to the UI.
            Task.Delay(500).ContinueWith(_ =>
            {
                var dispatcher = System.Windows.Application.Current?.Dispatcher;
                // With no application dispatcher the flag is reset so that later additions can
                // schedule again. Buffered items stay pending.
                if (dispatcher == null)
                {
                    Interlocked.Exchange(ref _incrementalFlushScheduled, 0);
                    return;
                }

                dispatcher.BeginInvoke(new Action(() =>
                {
                    // The flag is reset before flushing, so an addition that arrives during the
                    // flush schedules a new one.
                    Interlocked.Exchange(ref _incrementalFlushScheduled, 0);
                    if (FlushPendingFiles())
                    {
                        _needsSort = true;
                    }
                }));
            });
        }

        /// <summary>
        /// Flushes pending changes, then rebuilds Files ordered by FullName. It returns early only
        /// when nothing was flushed now and no earlier incremental flush left the order stale.
        /// </summary>
        private void ReloadFilesView()
        {
            if (!FlushPendingFiles() && !_needsSort)
            {
                return;
            }

            _needsSort = false;
            Files.CollectionChanged -= _filesCollectionChangedHandler;
            // A new ordered collection is assigned through the Files setter rather than sorting in
            // place. The handler is therefore moved from the old instance to the new one around
            // the swap.
            Files = Files.OrderBy(f => f.FullName).AsObservable();
            Files.CollectionChanged += _filesCollectionChangedHandler;
        }

        /// <summary>
        /// Applies buffered clears, removals and additions to Files and reports whether anything
        /// was pending. The two locks are always taken one after the other, never nested, as in the
        /// clear handler, so the threads cannot deadlock on them. In each flush, removals are
        /// applied before additions.
        /// </summary>
        private bool FlushPendingFiles()
        {
            bool hasAnyPending;
            lock (_lockRemoved)
            {
                hasAnyPending = _clearAllFiles || _pendingRemovedItems.Count > 0;
            }

            if (!hasAnyPending)
            {
                lock (_lockAdded)
                {
                    hasAnyPending = _pendingAddedItems.Count > 0;
                }
            }

            if (!hasAnyPending)
            {
                return false;
            }

            bool wasClear;
            lock (_lockRemoved)
            {
                wasClear = _clearAllFiles;
                _clearAllFiles = false;

                // On a clear, pending removals are dropped, since the whole collection is replaced
                // below.
                if (wasClear)
                {
                    _pendingRemovedItems.Clear();
                }
                else
                {
                    foreach (var file in _pendingRemovedItems)
                    {
                        Files.Remove(file);
                    }
                    _pendingRemovedItems.Clear();
                }
            }

            // The new empty collection raises no CollectionChanged of its own. IsFileListEmpty and
            // AllProtected are therefore raised by hand.
            if (wasClear)
            {
                Files.CollectionChanged -= _filesCollectionChangedHandler;
                Files = new ObservableCollection<IBlFile>();
                Files.CollectionChanged += _filesCollectionChangedHandler;
                OnPropertyChanged(nameof(IsFileListEmpty));
                OnPropertyChanged(nameof(AllProtected));
            }

            lock (_lockAdded)
            {
                // Additions are appended in arrival order, unsorted. Only ReloadFilesView orders
                // the list.
                Files.AddRange(_pendingAddedItems);
                _pendingAddedItems.Clear();
            }

            return true;
        }

        /// <summary>
        /// The add commands and Remove All are enabled only while CanAddFiles is true. The
        /// long-running operations clear CanAddFiles while they run.
        /// </summary>
        private void InitializeCommands()
        {
            AddFileCommand = new LongRunRelayCommand(AddFile, () => CanAddFiles);
            AddFolderCommand = new LongRunRelayCommand(AddFolder, () => CanAddFiles);
            ConnectToCloudCommand = new RelayCommand<CloudType>(ConnectToCloud);
            // No CanExecute predicate. The bool command parameter decides inside RemoveFiles
            // whether anything happens.
            RemoveFilesCommand = new LongRunRelayCommand<bool>(RemoveFiles);
            RemoveAllFilesCommand = new LongRunRelayCommand(RemoveAllFiles, () => Files.Any() && CanAddFiles);
            ShowErrorCommand = new RelayCommand<IBlFile>(ShowError);
            OpenInViewerCommand = new RelayCommand<IBlFile>(OpenInViewer);
            // Both language commands need a non-empty selection in which every file reports
            // IsLoaded.
            ChangeLanguageCommand = new RelayCommand<LanguagePair>(ChangeLanguages, x => SelectedFiles.Any() && SelectedFiles.All(f => f.IsLoaded));
            SelectAndChangeLanguageCommand = new RelayCommand(SelectAndChangeLanguages, () => SelectedFiles.Any() && SelectedFiles.All(f => f.IsLoaded));
            ProtectFilesCommand = new RelayCommand(ProtectFiles, () => Files.Any());
            ProtectAllFilesCommand = new RelayCommand(ProtectAllFiles, () => Files.Any());
        }

        /// <summary>
        /// An async void command handler. The outer catch logs failures from showing the dialog.
        /// The inner catch logs service failures and shows the message to the user. Unlike
        /// AddFolder, the chosen names go straight to AddFilesAsync without GetSupportedFiles
        /// filtering, and CanAddFiles is left unchanged.
        /// </summary>
        private async void AddFile()
        {
            var dialog = _dialogService.GetAddFileDialog(_blFileService.GetStoragesInfo());
            try
            {
                if (dialog.ShowDialog())
                {
                    try
                    {
                        IsShowProgressRing = true;
                        await _blFileService.AddFilesAsync(dialog.FileNames);
                    }
                    catch (Exception ex)
                    {
                        ServiceLocator.Current.GetInstance<ILogger>().Error(ex);
                        _messageService.ShowErrorMessage(ex.Message);
                    }
                    finally
                    {
                        IsShowProgressRing = false;
                    }
                }
            }
            catch (Exception ex)
            {
                CrashFileLogger.Log(ex, "FilesTabViewModel.AddFile.ShowDialog");
            }
        }

        /// <summary>
        /// Goes through AddFiles, which filters paths and toggles CanAddFiles and the ring.
        /// AddFiles has no catch, so its exceptions surface in the inner catch here.
        /// </summary>
        private async void AddFolder()
        {
            var dialog = _dialogService.GetAddFolderDialog(_blFileService.GetStoragesInfo());
            try
            {
                if (dialog.ShowDialog())
                {
                    try
                    {
                        await AddFiles(dialog.FileNames);
                    }
                    catch (Exception ex)
                    {
                        ServiceLocator.Current.GetInstance<ILogger>().Error(ex);
                        _messageService.ShowErrorMessage(ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                CrashFileLogger.Log(ex, "FilesTabViewModel.AddFolder.ShowDialog");
            }
        }

        /// <summary>
        /// Any exception from creating or showing the cloud window is only written to the crash
        /// log.
        /// </summary>
        private void ConnectToCloud(CloudType cloudType)
        {
            try
            {
                _windowViewService.GetCloudWindow(cloudType).ShowDialog();
            }
            catch (Exception ex)
            {
                CrashFileLogger.Log(ex, "FilesTabViewModel.ConnectToCloud.ShowDialog");
            }
        }

        /// <summary>
        /// A false parameter makes this a no-op. SelectedFiles is copied with ToList, so the
        /// service gets a fixed list even if the selection changes during the await. Failures are
        /// only logged, with no message to the user.
        /// </summary>
        private async void RemoveFiles(bool canRemove)
        {
            if (!canRemove)
            {
                return;
            }

            CanAddFiles = false;
            IsShowProgressRing = true;

            try
            {
                await _blFileService.RemoveFilesAsync(SelectedFiles.ToList());
            }
            catch (Exception ex)
            {
                CrashFileLogger.Log(ex, "FilesTabViewModel.RemoveFiles");
            }
            finally
            {
                IsShowProgressRing = false;
                CanAddFiles = true;
            }
        }

        private async void RemoveAllFiles()
        {
            CanAddFiles = false;
            IsShowProgressRing = true;

            try
            {
                await _blFileService.RemoveAllFilesAsync();
            }
            catch (Exception ex)
            {
                CrashFileLogger.Log(ex, "FilesTabViewModel.RemoveAllFiles");
            }
            finally
            {
                IsShowProgressRing = false;
                CanAddFiles = true;
            }
        }

        /// <summary>
        /// Only invalid files carry an error message. Any other file is ignored.
        /// </summary>
        private void ShowError(IBlFile file)
        {
            if (file is IInvalidBlFile invalidFile)
            {
                _messageService.ShowExclamationMessage(invalidFile.ErrorMessage);
            }
        }

        private void OpenInViewer(IBlFile file)
        {
            if (file is IInvalidBlFile)
            {
                return;
            }

            _windowViewService.ShowFileViewer(file);
        }

        /// <summary>
        /// An Unresolved pair does nothing. Otherwise every file in a snapshot of the selection is
        /// updated, the pair is recorded in history, and RecentLanguages is rebuilt. Two messages
        /// are then published to signal the language change and a project change.
        /// </summary>
        private void ChangeLanguages(LanguagePair languagePair)
        {
            if (languagePair.Equals(LanguagePair.Unresolved))
            {
                return;
            }

            var selectedFiles = SelectedFiles.ToList();

            foreach (var file in selectedFiles)
            {
                file.UpdateLanguages(languagePair);
            }

            _languageHistoryService.AddLanguagePairToHistory(languagePair);
            ReloadRecentLanguages();
            _eventBus.Publish(new FileAppliesLanguageMessage());
            _eventBus.Publish(ProjectChangedMessage.Default);
        }

        /// <summary>
        /// The picker is prefilled with the first selected file's languages. The chosen pair is
        /// applied to the whole selection only when Show returns true.
        /// </summary>
        private void SelectAndChangeLanguages()
        {
            var selectedFile = SelectedFiles.FirstOrDefault();
            if (selectedFile == null)
            {
                return;
            }

            ISelectLanguageView view = _windowViewService.GetSelectLanguageView(selectedFile.Languages);

            if (view.Show())
            {
                ChangeLanguages(view.GetSelectedLanguagePair());
            }
        }

        /// <summary>
        /// Each selected file is toggled on its own, so a mixed selection stays mixed but inverted.
        /// Example: A protected and B unprotected become A unprotected and B protected. With no
        /// selection, only the notifications below happen.
        /// </summary>
        private void ProtectFiles()
        {
            foreach (var selectedFile in SelectedFiles)
            {
                selectedFile.IsProtected = !selectedFile.IsProtected;
            }

            OnPropertyChanged(nameof(AllProtected));
            _eventBus.Publish(ProjectChangedMessage.Default);
        }

        /// <summary>
        /// A mixed state (null) maps to false through GetValueOrDefault, so everything gets
        /// protected. When all files are protected, everything is unprotected. When none are,
        /// everything is protected.
        /// </summary>
        private void ProtectAllFiles()
        {
            bool protect = !AllProtected.GetValueOrDefault();

            foreach (var file in Files)
            {
                file.IsProtected = protect;
            }

            OnPropertyChanged(nameof(AllProtected));
            _eventBus.Publish(ProjectChangedMessage.Default);
        }

        /// <summary>
        /// The only public entry point for adding paths. GetSupportedFiles is fully enumerated
        /// inside Task.Run, so the filtering runs off the UI thread. Exceptions reach the caller
        /// after the ring and CanAddFiles are restored.
        /// </summary>
        public async Task AddFiles(IEnumerable<string> paths)
        {
            CanAddFiles = false;
            IsShowProgressRing = true;

            try
            {
                var supportedPaths = await Task.Run(() => _blFileService.GetSupportedFiles(paths).ToList());
                await _blFileService.AddFilesAsync(supportedPaths);
            }
            finally
            {
                IsShowProgressRing = false;
                CanAddFiles = true;
            }
        }

        /// <summary>
        /// A fresh collection is built from the history service and assigned, so bindings see a new
        /// RecentLanguages instance.
        /// </summary>
        private void ReloadRecentLanguages()
        {
            RecentLanguages = _languageHistoryService.GetLanguageHistory().AsObservable();
        }
    }
}
