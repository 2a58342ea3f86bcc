/*
 * Base view model for a report tab that lists check errors of one type T taken from a shared error
 * storage. It reads the collection from the storage, enables WPF collection synchronization on it
 * with the storage's lock, and raises IsVisible whenever the collection changes. When a
 * ReportShowingMessage arrives on the UI thread, AttachErrors moves those hooks to whatever
 * collection the storage now returns. Commands for copying, ignoring, opening files, grouping and
 * reports are created in the constructor; most act on SelectedError and announce results on the
 * event bus. Derived classes supply the grid name, report generation and copy details, and Dispose
 * detaches handlers and bus subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Parts.Interfaces;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Messages.Errors;
using Soltenor.Core.Messaging;
using Soltenor.Core.Messages.Report;
using Soltenor.Core.Prism.Commands;
using Soltenor.Presentation.CustomControls;
using Soltenor.Presentation.Reports.Builders.Managers.Interfaces;
using Soltenor.Presentation.Resources;
using Soltenor.Presentation.UI.Services.Interfaces;


namespace Soltenor.Presentation.Report.ViewModels
{
    public abstract class ErrorsTabViewModel<T> : TabViewModel, System.IDisposable where T: CheckError
    {
        private readonly ICheckPart _part;
        protected readonly IClipboardService _clipboardService;
        protected readonly IWindowViewService _windowViewService;
        protected readonly IReportManager _reportManager;
        protected readonly ISegmentViewSettings _segmentViewSettings;
        protected readonly IEventBus _eventBus;
        protected readonly IErrorStorage _errorStorage;

        private bool _isDisposed;
        /// <summary>
        /// The storage's SyncLock, used both for binding synchronization and for reading Errors in
        /// GetIgnoredGroupErrors, so all of them share one lock.
        /// </summary>
        private readonly object _errorsLock;
        /// <summary>
        /// Handlers are kept in fields so the same delegate instances can be removed later.
        /// </summary>
        private readonly EventHandler _showCommentsChangedHandler;
        private readonly NotifyCollectionChangedEventHandler _collectionChangedHandler;
        /// <summary>
        /// The collection that the handlers and synchronization are attached to. It is kept apart
        /// from Errors, whose setter is public, so that AttachErrors and Dispose unhook the right
        /// collection.
        /// </summary>
        private ObservableCollection<T> _hookedErrors;

        public abstract string ReportGrid{ get; }
        protected abstract void GenerateReport();
        protected abstract void GenerateReportByLanguages();
        protected abstract List<KeyValuePair<string, string>> GetAdditionCopyInfo();
        protected abstract bool CanCreateReport();

        /// <summary>
        /// Visibility follows the check part's IsActive state.
        /// </summary>
        public override bool IsVisible => _part.IsActive;
        public bool IsCommentVisible => _segmentViewSettings.ShowComments;

        /// <summary>
        /// Errors are in storage
        /// </summary>
        private ObservableCollection<T> _errors;
        public ObservableCollection<T> Errors
        {
            get => _errors;
            set => SetProperty(ref _errors, value);
        }

        private T _selectedError;
        public T SelectedError
        {
            get => _selectedError;
            set
            {
                // OnSelectedErrorChanged runs only when SetProperty reports a change, so setting
                // the same error again publishes nothing.
                if (SetProperty(ref _selectedError, value))
                {
                    OnSelectedErrorChanged();
                }
            }
        }
        public ICommand CopyToClipboardCommand { get; private set; }
        public ICommand GenerateReportCommand { get; private set; }
        public ICommand IgnoreCommand { get; private set; }
        public ICommand IgnoreGroupCommand { get; private set; }
        public ICommand ShowFileCommand { get; private set; }
        public ICommand ExpandAllGroupsCommand { get; private set; }
        public ICommand CollapseAllGroupsCommand { get; private set; }
        public ICommand GenerateReportByLanguagesCommand { get; private set; }
        /// <summary>
        /// Token object that identifies this instance's bus subscriptions, so UnsubscribeAll in
        /// Dispose removes only those.
        /// </summary>
        private readonly object _checkRunRecipient = new object();

        protected ErrorsTabViewModel(ICheckPart part,
                                     IErrorStorage errorStorage,
                                     IClipboardService clipboardService,
                                     IWindowViewService windowViewService,
                                     IReportManager reportManager,
                                     ISegmentViewSettings segmentViewSettings,
                                     IEventBus eventBus)
        {
            _part = part;
            _clipboardService = clipboardService;
            _windowViewService = windowViewService;
            _reportManager = reportManager;
            _segmentViewSettings = segmentViewSettings;
            _eventBus = eventBus;

            _errorStorage = errorStorage;
            _errorsLock = _errorStorage.SyncLock;
            
            Errors = _errorStorage.Get<T>();
            _hookedErrors = Errors;

            _showCommentsChangedHandler = (o,e) => OnPropertyChanged(nameof(IsCommentVisible));
            _segmentViewSettings.ShowCommentsChanged += _showCommentsChangedHandler;
            _collectionChangedHandler = (s, e) => OnPropertyChanged(nameof(IsVisible));
            // Any add, remove or reset re-raises IsVisible. This gives PropertyChanged listeners
            // keyed on "IsVisible", such as the handler in ReportTabsController, a chance to
            // re-read visibility.
            Errors.CollectionChanged += _collectionChangedHandler;

            InitializeBaseCommands();

            // Lets WPF bindings accept changes to Errors made on other threads while _errorsLock
            // is held.
            BindingOperations.EnableCollectionSynchronization(Errors, _errorsLock);

            // The handler runs on the UI thread, so reattachment happens there.
            _eventBus.SubscribeOnUIThread<ReportShowingMessage>(_checkRunRecipient, m => AttachErrors());
        }

        public void AttachErrors()
        {
            // The storage can hand out a new collection object; if it returns the reference
            // already hooked, nothing changes.
            var current = _errorStorage.Get<T>();

            if (ReferenceEquals(current, _hookedErrors))
            {
                return;
            }

            var previous = _hookedErrors;

            // The old collection is unhooked before the new one is hooked, so only one collection
            // at a time raises IsVisible through this handler.
            previous.CollectionChanged -= _collectionChangedHandler;
            BindingOperations.DisableCollectionSynchronization(previous);

            current.CollectionChanged += _collectionChangedHandler;
            BindingOperations.EnableCollectionSynchronization(current, _errorsLock);

            _hookedErrors = current;
            Errors = current;

            // Called after Errors is updated, so overrides see the new collection both in the
            // argument and in the property.
            OnErrorsReattached(previous, current);
            // Raised explicitly because swapping collections raises no CollectionChanged event.
            OnPropertyChanged(nameof(IsVisible));
        }

        protected virtual void OnErrorsReattached(ObservableCollection<T> previous, ObservableCollection<T> current) {}
        
        protected void InitializeBaseCommands()
        {
            CopyToClipboardCommand = new RelayCommand(CopyToClipboard, CanCopyToClipboard);
            GenerateReportCommand = new RelayCommand(GenerateReport, CanCreateReport);
            IgnoreCommand = new RelayCommand<object>(Ignore);
            // This non-null check also guards GetIgnoredGroupErrors, which reads
            // SelectedError.Kind.
            IgnoreGroupCommand = new RelayCommand(IgnoreGroup, () => SelectedError != null);
            ShowFileCommand = new RelayCommand(ShowFile, CanShowFile);
            GenerateReportByLanguagesCommand = new RelayCommand(GenerateReportByLanguages, CanCreateReport);
            ExpandAllGroupsCommand = new RelayCommand(ExpandAllGroups);
            CollapseAllGroupsCommand = new RelayCommand(CollapseAllGroups);
        }

        protected virtual void OnSelectedErrorChanged()
        {
            // A cleared selection publishes nothing; only a new non-null error is announced.
            if (SelectedError != null)
            {
                _eventBus.Publish(new SelectedErrorChanged(SelectedError));
            }

            OnPropertyChanged(nameof(SelectedError));
        }

        protected virtual void CopyToClipboard()
        {
            _clipboardService.Copy(GetAdditionCopyInfo(), SelectedError);
        }         
        protected virtual bool CanCopyToClipboard()
        {
            return SelectedError != null;
        }
        protected virtual bool CanShowFile()
        {
            return SelectedError != null;
        }
        protected virtual void Ignore(object errorObj)
        {
            // Takes object because the value arrives as a command parameter; null, or anything
            // that is not a CheckError, returns without effect.
            if (errorObj == null)
            {
                return;
            }

            var error = errorObj as CheckError;

            if (error == null)
            {
                return;
            }

            // Toggles the flag, so executing twice on the same error restores its state.
            error.IsIgnored = !error.IsIgnored;

            _eventBus.Publish(new ErrorChangeMessage{ ChangedError = error });
        }

        private void IgnoreGroup()
        {
            IgnoreGroup(GetIgnoredGroupErrors());
        }

        private void IgnoreGroup(List<T> errors)
        {
            if (!errors.Any())
            {
                return;
            }

            // If any error in the group is not ignored, all become ignored; only when every one is
            // already ignored are all un-ignored. For a group of three with one ignored, all three
            // end up ignored, and running again clears all three.
            var unIgnoreError = errors.Any(x => !x.IsIgnored);
            
            foreach (var e in errors)
            {
                e.IsIgnored = unIgnoreError;
            }

            // Only the last error of the group is sent in the message.
            _eventBus.Publish(new GroupIgnoreMessage{ LastChangedError = errors.Last() });
        } 

        protected virtual void ShowFile()
        {
            var e = SelectedError;
            if (e == null)
            {
                return;
            }

            _windowViewService.ShowFileViewer(e.File, e.Index);
        }

        protected virtual List<T> GetIgnoredGroupErrors()
        {
            // Filtered under _errorsLock and copied with ToList, so the returned list does not
            // change if Errors is modified afterwards.
            lock (_errorsLock)
            {
                // Matches by Kind equality with the selected error, so the result includes the
                // selected error itself.
                return Errors.Where(x => x.Kind.Equals(SelectedError.Kind)).ToList();
            }
        }

        private void ExpandAllGroups()
        {
            // The grid name lets receivers tell which report grid should react.
            _eventBus.Publish(new ExpandAllGroupsMessage{ GridName = ReportGrid });
        }

        private void CollapseAllGroups()
        {
            _eventBus.Publish(new CollapseAllGroupsMessage {GridName = ReportGrid });
        }
        
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Standard dispose pattern; repeated calls return early through _isDisposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }

            if (disposing)
            {
                _segmentViewSettings.ShowCommentsChanged -= _showCommentsChangedHandler;
                // Uses _hookedErrors rather than Errors, because that is the collection the
                // handler is attached to.
                _hookedErrors.CollectionChanged -= _collectionChangedHandler;
                _eventBus.UnsubscribeAll(_checkRunRecipient);
            }

            _isDisposed = true;
        }
    }
}
