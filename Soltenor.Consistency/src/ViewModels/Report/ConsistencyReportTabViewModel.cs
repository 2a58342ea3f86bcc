/*
 * Backs the consistency-error tab: it shows consistency errors and lets the user pick one
 * inconsistency unit of an error and apply a fix to it. Each error's apply-fix flag follows the
 * WithoutTags setting, and the flags are recomputed on construction, when checking ends, when the
 * errors collection is replaced, and, batched onto the dispatcher, whenever that collection
 * changes. Grid selection comes in through SelectionChangedCommand and sets either SelectedError
 * or SelectedInconsistencyUnit, and picking an error preselects its first unit. The show-file,
 * copy and report actions work on the selected unit or on the consistency report type and pass the
 * work to the window, clipboard and report services.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Soltenor.Consistency.Resources;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.SpecificSettings.Inconsistencies;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Messages.Report;
using Soltenor.Core.Messaging;
using Soltenor.Core.Prism.Commands;
using Soltenor.Core.Segments;
using Soltenor.Presentation.CustomControls;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Report.ViewModels;
using Soltenor.Presentation.Reports.Builders.Managers.Interfaces;
using Soltenor.Presentation.Resources;
using Soltenor.Presentation.UI.Services.Interfaces;
using Xceed.Wpf.DataGrid;

namespace Soltenor.Consistency.ViewModels.Report
{
    [Export]
    public class ConsistencyReportTabViewModel : ErrorsTabViewModel<ConsistencyError>
    {
        private readonly IAppSettingsService _settings;
        /// <summary>
        /// The same delegate instance is kept so that OnErrorsReattached and Dispose can remove it,
        /// because a new lambda would not match the subscribed one.
        /// </summary>
        private readonly NotifyCollectionChangedEventHandler _setApplyFixHandler;
        /// <summary>
        /// True while a background refresh is queued, so a burst of collection changes leads to a
        /// single refresh pass.
        /// </summary>
        private bool _applyFixPending;
        private ConsistencyTuViewModel _selectedInconsistencyUnit;

        public override string HeaderInfo => ConsistencyReport.ConsistencyReportTabHeader;

        public override string ReportGrid => ConsistencyReport.ConsistensyReportGrid;

        public ConsistencyTuViewModel SelectedInconsistencyUnit
        {
            get => _selectedInconsistencyUnit;
            set => SetProperty(ref _selectedInconsistencyUnit, value);
        }

        public ICommand FixCommand { get; private set; }

        public ICommand SelectionChangedCommand { get; private set; }

        [ImportingConstructor]
        public ConsistencyReportTabViewModel(ConsistencyPart part, IErrorStorage errorStorage, IClipboardService clipboardService, IWindowViewService windowViewService,
                                             IReportManager reportManager, ISegmentViewSettings segmentViewSettings, IEventBus eventBus, IAppSettingsService settings) 
            : base(part, errorStorage, clipboardService, windowViewService, reportManager, segmentViewSettings, eventBus)
        {
            _settings = settings;

            // Clears the selected error when a new check starts.
            eventBus.Subscribe<StartCheckingMessage>(this, m => SelectedError = null);
            eventBus.Subscribe<EndCheckingMessage>(this, m => SetApplyFixPermission());
            _setApplyFixHandler = (o, e) => DeferSetApplyFixPermission();
            Errors.CollectionChanged += _setApplyFixHandler;
            // Sets the flags on any errors that are already present before any change event fires.
            SetApplyFixPermission();

            InitializeCommands();
        }

        private void InitializeCommands()
        {
            FixCommand = new RelayCommand(Fix);
            SelectionChangedCommand = new RelayCommand<DataGridSelectionChangedEventArgs>(SelectionChanged);
        }

        private void DeferSetApplyFixPermission()
        {
            // For example, adding 100 errors one at a time raises 100 events but queues only one
            // refresh.
            if (_applyFixPending)
            {
                return;
            }

            _applyFixPending = true;
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
            {
                // The flag is reset before the refresh runs, so a change made after this point
                // queues another pass instead of being lost.
                _applyFixPending = false;
                SetApplyFixPermission();
            }));
        }

        private void SetApplyFixPermission()
        {
            // The cast throws if TargetSettings is not an InconsistencySubSettings. A fix is
            // allowed only when WithoutTags is false.
            bool isWithoutTags = ((InconsistencySubSettings)_settings.Settings.Inconsistency.TargetSettings).WithoutTags.Value;
            foreach (ConsistencyError error in Errors)
            {
                error.RefreshApplyFix(!isWithoutTags);
            }
        }

        private void Fix()
        {
            // A null selection and a unit whose AllowApplyFix is false both fall through to this
            // early return.
            if (SelectedInconsistencyUnit is not { AllowApplyFix: true })
            {
                return;
            }

            SelectedInconsistencyUnit.Error.Fix(SelectedInconsistencyUnit);
            // The selection is cleared after the fix so the fixed unit cannot be fixed a second
            // time.
            SelectedInconsistencyUnit = null;
        }

        protected override void ShowFile()
        {
            if (SelectedInconsistencyUnit is { } tu)
            {
                _windowViewService.ShowFileViewer(tu.File, tu.Index);
            }
        }

        protected override bool CanShowFile() => SelectedInconsistencyUnit != null;

        protected override void CopyToClipboard() => _clipboardService.Copy(GetAdditionCopyInfo(), SelectedInconsistencyUnit);

        protected override bool CanCopyToClipboard() => SelectedInconsistencyUnit != null;

        protected override void GenerateReport()
        {
            var reportArguments = new ReportArguments(ReportType.Consistency, _segmentViewSettings.TagMode);
            _reportManager.CreateReport(reportArguments);
        }

        protected override bool CanCreateReport() => _reportManager.CanCreateReport(ReportType.Consistency);

        protected override void GenerateReportByLanguages()
        {
            var reportArguments = new ReportArguments(ReportType.Consistency, _segmentViewSettings.TagMode);
            _reportManager.CreateReportByLanguages(reportArguments);
        }

        protected override List<KeyValuePair<string, string>> GetAdditionCopyInfo()
        {
            // When no error is selected the list stays empty, and only the selected unit is
            // copied.
            var additionCopyInfo = new List<KeyValuePair<string, string>>();

            if (SelectedError != null)
            {
                additionCopyInfo.Add(new KeyValuePair<string, string>(ReportContent.Description, SelectedError.Kind.Message));
            }

            return additionCopyInfo;
        }

        protected override void OnSelectedErrorChanged()
        {
            base.OnSelectedErrorChanged();
            // Takes the error's first unit, or null when the error has no units.
            SelectedInconsistencyUnit = SelectedError == null 
                                                        ? null 
                                                        : SelectedError.InconsistencyUnits.FirstOrDefault();
        }

        protected override void OnErrorsReattached(ObservableCollection<ConsistencyError> previous, ObservableCollection<ConsistencyError> current)
        {
            // Moves the handler from the old collection to the new one and refreshes, because
            // errors in the new collection have not had their flags set.
            previous.CollectionChanged -= _setApplyFixHandler;
            current.CollectionChanged += _setApplyFixHandler;
            SetApplyFixPermission();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Errors.CollectionChanged -= _setApplyFixHandler;
                _eventBus.Unsubscribe<StartCheckingMessage>(this);
                _eventBus.Unsubscribe<EndCheckingMessage>(this);
            }
            base.Dispose(disposing);
        }

        private void SelectionChanged(DataGridSelectionChangedEventArgs args)
        {
            // Takes the first selection entry that added items. A change that only removes items
            // leaves the selection as it was.
            var selectionInfo = args.SelectionInfos.FirstOrDefault(i => i.AddedItems.Any());
            if (selectionInfo == null)
            {
                return;
            }
            // A context with details is the master level, whose rows are errors, and the other
            // rows are units. If the item is a different type, the cast gives null and the
            // selection is cleared.
            if (selectionInfo.DataGridContext.HasDetails)
            {
                SelectedError = selectionInfo.AddedItems.First() as ConsistencyError;
            }
            else
            {
                SelectedInconsistencyUnit = selectionInfo.AddedItems.First() as ConsistencyTuViewModel;
            }
        }
    }
}
