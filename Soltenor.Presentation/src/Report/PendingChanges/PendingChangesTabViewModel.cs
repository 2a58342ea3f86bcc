/*
 * Keeps a live, newest-first list of translation units whose targets hold unsaved edits, with
 * commands to roll them back, export them as a report or open their file. Initialize seeds the
 * list from every loaded file plus the units handed over by the pending-changes courier, then
 * subscribes to event-bus messages. Target-change and file-saved messages go through
 * TuStateChanged, which adds, refreshes or drops an entry, while file removal and file clearing
 * drop entries in bulk. A CollectionChanged handler keeps NoChanges current, and Dispose detaches
 * it along with all bus subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using DevExpress.Mvvm.Native;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Messages.Files;
using Soltenor.Core.Messages.Segments;
using Soltenor.Core.Messaging;
using Soltenor.Core.Prism.Commands;
using Soltenor.Core.Segments;
using Soltenor.Core.Services;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Report.ViewModels;
using Soltenor.Presentation.Reports.Builders.Managers.Interfaces;
using Soltenor.Presentation.UI.Services.Interfaces;

namespace Soltenor.Presentation.Report.PendingChanges
{
    [Export]
    public class PendingChangesTabViewModel : TabViewModel, IDisposable
    {
        private readonly ICommonReportManager             _reportManager;
        private readonly IWindowViewService               _windowViewService;
        private readonly ITokenizationService             _tokenizationService;
        private readonly IEventBus                        _eventBus;
        private readonly IBlFileService                   _blFileService;
        /// <summary>
        /// Held as a field so Dispose can remove the exact delegate that was attached; a new lambda
        /// written there would not match, and the handler would stay attached.
        /// </summary>
        private readonly NotifyCollectionChangedEventHandler _collectionChangedHandler;

        private bool                    _isDisposed;
        private PendingChangeViewModel  _selectedChange;
        private bool                    _noChanges;
        /// <summary>
        /// Taken only by TuStateChanged, so that method's lookup and the insert, refresh or remove
        /// that follows run as one step per call.
        /// </summary>
        private readonly object         _changesLock = new object();

        public override string HeaderInfo => Soltenor.Presentation.Resources.PendingChanges.PendingChangesTabHeader;
        public override bool   IsVisible  => true;

        public ObservableCollection<PendingChangeViewModel> Changes { get; private set; }

        public PendingChangeViewModel SelectedChange
        {
            get => _selectedChange;
            set
            {
                // IsEditorVisible is derived from SelectedChange, so it is raised only when the
                // selection actually changes.
                if (SetProperty(ref _selectedChange, value))
                    OnPropertyChanged("IsEditorVisible");
            }
        }

        public bool NoChanges
        {
            get => _noChanges;
            set => SetProperty(ref _noChanges, value);
        }

        public bool IsEditorVisible => SelectedChange != null;

        public ICommand RollbackCommand              { get; private set; }
        public ICommand RollbackAllCommand           { get; private set; }
        public ICommand RollbackSelectedCommand      { get; private set; }
        public ICommand ExportPendingChangesCommand  { get; private set; }
        public ICommand ShowFileCommand              { get; private set; }

        [ImportingConstructor]
        public PendingChangesTabViewModel(IEventBus eventBus, ICommonReportManager reportManager, ITokenizationService tokenizationService,
            IPendingChangesCourier pendingChangesCourier, IWindowViewService windowViewService, IBlFileService blFileService)
        {
            Changes = new ObservableCollection<PendingChangeViewModel>();
            _collectionChangedHandler = (o, e) => ChangesCollectionChanged();

            Changes.CollectionChanged += _collectionChangedHandler;
            _reportManager            = reportManager;
            _tokenizationService      = tokenizationService;
            _windowViewService        = windowViewService;
            _eventBus                 = eventBus;
            _blFileService            = blFileService;

            InitializeCommands();
            Initialize(pendingChangesCourier);
        }

        /// <summary>
        /// Unsubscribing first means a repeated call replaces the four handlers rather than adding
        /// a second set.
        /// </summary>
        public void Initialize(IPendingChangesCourier pendingChangesCourier)
        {
            _eventBus.Unsubscribe<TranslationUnitTargetChanged>(this);
            _eventBus.Unsubscribe<FilesClearMessage>(this);
            _eventBus.Unsubscribe<FileRemovedMessage>(this);
            _eventBus.Unsubscribe<FileSavedMessage>(this);

            Changes.Clear();
            foreach (var file in _blFileService.GetLoadedFiles())
            {
                foreach (var tu in file.TranslationUnits.Where(t => t.Target.HasChanges))
                {
                    Changes.Add(new PendingChangeViewModel(tu, _tokenizationService));
                }
            }

            foreach (var tu in pendingChangesCourier.GetPendingsTu())
            {
                // A courier unit is skipped when an entry with the same full file name and
                // position already exists, so a unit that is both loaded and handed over appears
                // once.
                if (!Changes.Any(c => c.TranslationUnit.FullFileName == tu.FullFileName && c.TranslationUnit.Position == tu.Position))
                    Changes.Add(new PendingChangeViewModel(tu, _tokenizationService));
            }
            // The courier is emptied only after its units have been copied into Changes.
            pendingChangesCourier.ReleaseAllPendings();
            // Sorts by modification date, newest first. OrderByDescending puts null dates last, so
            // dates 12:00, null, 10:00 end up as 12:00, 10:00, null. The collection is then
            // refilled rather than replaced, which keeps bound views and the attached handler.
            var orderedChanges = Changes.OrderByDescending(c => c.TranslationUnit.Target.ModifiedDate).ToList();
            Changes.Clear();
            foreach (var change in orderedChanges)
                Changes.Add(change);

            NoChanges = !Changes.Any();

            // Handlers are attached only after seeding and sorting finish.
            _eventBus.Subscribe<TranslationUnitTargetChanged>(this, x => TuStateChanged(x.TranslationUnit));
            _eventBus.Subscribe<FilesClearMessage>(this, x => Changes.Clear());
            _eventBus.Subscribe<FileRemovedMessage>(this, x => FileRemoved(x.File));
            _eventBus.Subscribe<FileSavedMessage>(this, FileSaved);
        }

        private void InitializeCommands()
        {
            RollbackCommand             = new RelayCommand(RollbackChanges, () => SelectedChange != null);
            RollbackAllCommand          = new LongRunRelayCommand(RollbackAll);
            RollbackSelectedCommand     = new LongRunRelayCommand(RollbackSelected);
            ExportPendingChangesCommand = new RelayCommand(ExportPendingChanges, CanExport);
            ShowFileCommand             = new RelayCommand(ShowFile, CanShowFile);
        }

        private void ChangesCollectionChanged() => NoChanges = !Changes.Any();

        private void ExportPendingChanges()
        {
            var args = new ReportArguments(ReportType.PendingChanges);
            _reportManager.CreateReport(args, Changes.ToList());
        }

        /// <summary>
        /// Depends on RollbackCommand's predicate to guarantee a selection is present.
        /// </summary>
        private void RollbackChanges() => SelectedChange.TranslationUnit.Target.RollbackChanges();

        private void RollbackAll()
        {
            // Iterates a copy, so entries removed from Changes while the rollbacks run do not
            // break the enumeration.
            foreach (var change in Changes.ToList())
                change.TranslationUnit.Target.RollbackChanges();
        }

        private void RollbackSelected()
        {
            // LongRunRelayCommand is given no can-execute predicate here, so the null selection is
            // checked in the body.
            if (SelectedChange == null) return;
            SelectedChange.TranslationUnit.Target.RollbackChanges();
        }

        private bool CanExport() => Changes.Any();

        private void ShowFile()
        {
            if (SelectedChange == null) return;
            _windowViewService.ShowFileViewer(SelectedChange.TranslationUnit.File, SelectedChange.TranslationUnit.Index);
        }

        private bool CanShowFile() => SelectedChange != null;

        private void TuStateChanged(ITranslationUnit tu)
        {
            lock (_changesLock)
            {
                // Units are matched by full file name and position, the same key Initialize uses
                // to skip duplicates.
                var exists = Changes.Where(c => c.TranslationUnit.FullFileName == tu.FullFileName && c.TranslationUnit.Position == tu.Position).ToList();
                if (tu.Target.HasChanges)
                {
                    // A unit that newly has edits goes to the top, keeping the newest-first order.
                    // An existing entry is rebuilt in place through UpdateChangeState, but it is
                    // not moved.
                    if (!exists.Any())
                        Changes.Insert(0, new PendingChangeViewModel(tu, _tokenizationService));
                    else
                        exists.First().UpdateChangeState();
                }
                else
                {
                    // Once the target no longer reports changes, every matching entry is removed,
                    // not just the first.
                    foreach (var change in exists)
                        Changes.Remove(change);
                }
            }
        }

        private void FileRemoved(IBlFile file)
        {
            // Files are matched by full name, and the matches are copied to a list first because
            // Changes is modified inside the loop.
            foreach (var change in Changes.Where(f => f.TranslationUnit.File.FullName == file.FullName).ToList())
                Changes.Remove(change);
        }

        private void FileSaved(FileSavedMessage message)
        {
            // Only units at the positions the message lists as changed are re-evaluated, each
            // through the same add, refresh or remove logic as a target-change message.
            message.File.TranslationUnits.Where(u => message.ChangedPositions.Contains(u.Position)).ForEach(TuStateChanged);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls return here and do nothing.
            if (_isDisposed) return;

            if (disposing)
            {
                Changes.CollectionChanged -= _collectionChangedHandler;
                // Removes every bus subscription made for this instance, including the four from
                // Initialize.
                _eventBus.UnsubscribeAll(this);
            }

            _isDisposed = true;
        }
    }
}
