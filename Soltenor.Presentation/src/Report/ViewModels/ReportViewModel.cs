/*
 * Drives the report window: it prepares the window before showing, tracks whether pending changes
 * need saving, saves modified files, exports a full report and handles closing. PrepareForShow
 * runs in a fixed order: it announces the report, rebuilds the tabs, reloads pending changes from
 * the courier and then pre-builds segment views in background batches on the dispatcher. Closing
 * takes two steps: OnClosing asks the user about saving and stores the answer, and OnClosed acts
 * on it, resets it and announces that the report has closed. The save state comes from
 * ChangesViewModel.Changes, while saving itself works on the loaded files marked as modified.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Messages.Report;
using Soltenor.Core.Messages.Settings;
using Soltenor.Core.Messaging;
using Soltenor.Core.Mvvm;
using Soltenor.Core.Prism.Commands;
using Soltenor.Core.Segments;
using Soltenor.Core.Statistics;
using Soltenor.Presentation.ConfigurationSettings.ViewModels;
using Soltenor.Presentation.CustomControls;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Help;
using Soltenor.Presentation.Reports.Builders.Managers.Interfaces;
using Soltenor.Presentation.Report.PendingChanges;
using Soltenor.Presentation.UI.Services.Interfaces;
using Soltenor.Resources.Presentation;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Logs;

namespace Soltenor.Presentation.Report.ViewModels
{
    [Export]
    public class ReportViewModel : ViewModelBase, IPartImportsSatisfiedNotification
    {
        private readonly IReportManager _reportManager;
        private readonly IMessageService _messageService;
        private readonly IBlFileService _blFileService;
        private readonly IStatisticService _statisticService;
        private readonly IBlFileNotificationService _blFileNotificationService;
        private readonly ISegmentViewSettings _contentSettings;
        private readonly IErrorStorage _errorStorage;
        private bool _isPreparing = false;

        public ICommand SaveAllChanges { get; private set; }
        public RelayCommand ExportAll { get; private set; }
        public ICommand ShowHelpCommand { get; private set; }
        public ICommand FindCommand { get; private set; }

        [Import]
        public IEventBus EventAggregator { get; set; }
        [Import]
        public PendingChangesTabViewModel ChangesViewModel { get; set; }
        [Import]
        public IPendingChangesCourier PendingChangesCourier { get; set; }
        [Import]
        public ReportTabsController TabsController { get; set; }

        /// <summary>
        /// Whether there is anything to save is judged from the pending-changes list only, not from
        /// the files' IsModified flags.
        /// </summary>
        private bool NeedsSave { get => ChangesViewModel.Changes.Count > 0; }
        public bool IsPreparing
        {
            get => _isPreparing;
            set => SetProperty(ref _isPreparing, value);
        }
        public bool IncludeIgnoredErrors
        {
            get { return _reportManager.IncludeIgnoredErrors; }
            // Forwards to the report manager and raises PropertyChanged only when the value
            // actually differs.
            set
            {
                if (_reportManager.IncludeIgnoredErrors != value)
                {
                    _reportManager.IncludeIgnoredErrors = value;
                    OnPropertyChanged("IncludeIgnoredErrors");
                }
            }
        }
        public OptionsSettingsViewModel Options { get; private set; }
        public ConfigSettingsViewModel Settings { get; private set; }
        /// <summary>
        /// Set by OnClosing from the user's answer and read by OnClosed, which then puts it back to
        /// true for the next close.
        /// </summary>
        private bool _saveAfterClose = true;

        [ImportingConstructor]
        public ReportViewModel(IReportManager reportManager, IMessageService messageService,
            HelpViewModel helpViewModel, IBlFileService blFileService,
            ConfigSettingsViewModel settings, IStatisticService statisticService,
            IBlFileNotificationService blFileNotificationService, ISegmentViewSettings contentSettings, IErrorStorage errorStorage)
        {
            Settings = settings;
            Options = settings.Options;
            _reportManager = reportManager;
            _messageService = messageService;
            _blFileService = blFileService;
            _statisticService = statisticService;
            _blFileNotificationService = blFileNotificationService;
            _contentSettings = contentSettings;
            _errorStorage = errorStorage;
            // Save is enabled only while NeedsSave holds, and export only while the manager can
            // build a full report.
            SaveAllChanges = new RelayCommand(DoSaveAllChanges, () => NeedsSave);
            ExportAll = new RelayCommand(DoExportAll, CanCreateFullReport);
            FindCommand = new RelayCommand(Find);

            ShowHelpCommand = helpViewModel.ShowOnlineHelpCommand;
        }

        public void OnImportsSatisfied()
        {
        }

        public void ReinitializePendingChanges()
        {
            ChangesViewModel.Initialize(PendingChangesCourier);
        }

        public void PrepareForShow()
        {
            EventAggregator.Publish(new ReportShowingMessage());
            TabsController.RebuildForShow();
            ReinitializePendingChanges();
            PreBuildSegmentViews();
        }

        private void DoExportAll()
        {
            var args = new ReportArguments(ReportType.Full, _contentSettings.TagMode);
            _reportManager.CreateReport(args);
        }

        private bool CanCreateFullReport()
        {
            return _reportManager.CanCreateReport(ReportType.Full);
        }

        /// <summary>
        /// Saves every loaded modified file at once and waits for all of them; each save reports
        /// its own failure to the user, and anything else is logged. Whatever happens,
        /// ProjectChangedMessage goes out and WPF re-queries command states, so SaveAllChanges
        /// reflects NeedsSave again.
        /// </summary>
        private async void DoSaveAllChanges()
        {
            var changing = _blFileService.GetLoadedFiles().Where(f => f.IsModified).ToList();
            var tasks = changing.Select(SaveBlFileChangesAsync).ToList();
            try 
            {
                await System.Threading.Tasks.Task.WhenAll(tasks);
            }
            catch (Exception e) 
            {
                CrashFileLogger.Log(e, "ReportViewModel.DoSaveAllChanges");
            }
            finally
            {
                EventAggregator.Publish(ProjectChangedMessage.Default);
                System.Windows.Input.CommandManager.InvalidateRequerySuggested();
            }
        }

        private void Find()
        {
            TabsController.SelectSearchTab();
        }

        private async System.Threading.Tasks.Task SaveBlFileChangesAsync(IBlFile file)
        {
            try
            {
                // The positions of units with changed targets are collected before SaveFile runs
                // and are then passed to the saved-file notification.
                var changedUnitsPositions = file.TranslationUnits
                    .Where(tu => tu.Target.HasChanges)
                    .Select(u => u.Position)
                    .ToList();

                await _blFileService.SaveFile(file);
                _blFileNotificationService.SendFileSavedNotification(file, changedUnitsPositions);
            }
            catch (Exception ex)
            {
                // A full disk gets a dedicated message and other failures show the exception text;
                // both are wrapped with the file's full name.
                var message = ex.IsDiskFull() ? UserMessages.NotEnoughDiskSpace : ex.Message;
                _messageService.ShowErrorMessage(string.Format(UserMessages.SaveChangesFailedFile, file.FullName, message));
            }
        }

        /// <summary>
        /// Returns true only when changes are pending and the user picks Cancel. Otherwise it
        /// returns false, after recording whether the answer was Yes.
        /// </summary>
        public bool OnClosing()
        {
            if (NeedsSave)
            {
                var msgBoxResult = _messageService.ShowSaveReportMessage();
                if (msgBoxResult == MessageBoxResult.Cancel)
                    return true;

                _saveAfterClose = msgBoxResult == MessageBoxResult.Yes;
            }

            return false;
        }

        public void PreBuildSegmentViews()
        {
            // Errors from GetForTQA are materialised once; when there are none, it returns without
            // touching IsPreparing.
            var unprotectedToPreBuild = _errorStorage.GetForTQA().ToList();

            if (unprotectedToPreBuild.Count == 0)
                return;
            // Each error contributes its source and target segment, so 30 errors give 60 segments.
            var segmentsToPreBuild = unprotectedToPreBuild
                .SelectMany(e => new[] { e.Source, e.Target })
                .ToList();
            IsPreparing = true;

            // Render settings are copied from the content settings once, with wrapping forced off,
            // and every batch shares them.
            var settings = new SegmentViewerPresenter.ViewSettings
            {
                FontSize = _contentSettings.SegmentFontSize,
                FontFamily = _contentSettings.SegmentFontFamily,
                WrapText = false,
                ShowHiddenFormatting = _contentSettings.ShowHiddenFormatting,
                HiddenSymbolsColor = _contentSettings.HiddenSymbolsColor,
                TagMode = _contentSettings.TagMode
            };
            PreBuildBatch(segmentsToPreBuild, 0, settings);
        }
        
        private void PreBuildBatch(List<SegmentViewModel> segments, int startIndex, SegmentViewerPresenter.ViewSettings settings)
        {
            // Each batch runs on the UI dispatcher at Background priority and queues the next one,
            // so the UI stays responsive between batches of 50.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                var endIndex = Math.Min(startIndex + 50, segments.Count);

                for (int i = startIndex; i < endIndex; i++)
                {
                    SegmentViewerPresenter.PreBuildView(segments[i], settings);
                }

                // IsPreparing clears once 200 segments are built even if more remain, or else when
                // the last batch finishes. With 120 segments, batches end at 50, 100 and 120, and
                // the third one clears it. With 500 segments, the fourth batch, ending at 200,
                // clears it while six more batches continue.
                if (IsPreparing && endIndex >= 200)
                {
                    IsPreparing = false;
                }
                if (endIndex < segments.Count)
                {
                    PreBuildBatch(segments, endIndex, settings);
                }
                if (IsPreparing && endIndex >= segments.Count)
                {
                    IsPreparing = false;
                }
            }));
        }

        public void OnClosed()
        {
            // DoSaveAllChanges is not awaited: it returns to this method once its first await has
            // to wait, so ReportClosedMessage can go out before the saves finish. Without saving,
            // ProjectChangedMessage is still sent when the changes view holds changes.
            if (_saveAfterClose && NeedsSave)
                DoSaveAllChanges();
            else if (!ChangesViewModel.NoChanges)
                EventAggregator.Publish(ProjectChangedMessage.Default);
            _saveAfterClose = true;
            // Usage statistics are sent on a thread-pool task without waiting for it.
            System.Threading.Tasks.Task.Run(()=>_statisticService.SendFinishUsageStats());
            EventAggregator.Publish(new ReportClosedMessage());
        }
    }
}
