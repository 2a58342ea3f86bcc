using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Messaging;
using Soltenor.Core.Prism.Commands;
using Soltenor.Formal.Resources;
using Soltenor.Presentation.CustomControls;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Report.ViewModels;
using Soltenor.Presentation.Reports.Builders.Managers.Interfaces;
using Soltenor.Presentation.UI.Services.Interfaces;

namespace Soltenor.Formal.ViewModels.Report
{
    /// <summary>
    /// The formal checks tab: the errors the formal part found, their Excel report, and the fix of
    /// the selected error where it carries one.
    /// </summary>
    [Export]
    public class CommonReportTabViewModel : ErrorsTabViewModel<CommonError>
    {
        public override string HeaderInfo => CommonReport.ReportTabHeader;

        public override string ReportGrid => CommonReport.ReportGrid;

        /// <summary>The selected error when it carries a fixer, else null.</summary>
        public FixableError SelectedFixableError => SelectedError as FixableError;

        public ICommand FixCommand { get; private set; }

        [ImportingConstructor]
        public CommonReportTabViewModel(CommonPart part, IErrorStorage errorStorage, IClipboardService clipboardService, IWindowViewService windowViewService,
                                        IReportManager reportManager, ISegmentViewSettings segmentViewSettings, IEventBus eventBus)
            : base(part, errorStorage, clipboardService, windowViewService, reportManager, segmentViewSettings, eventBus)
        {
            // Fixing is offered only where the error's protection allows an auto-fix.
            FixCommand = new RelayCommand(() => SelectedFixableError?.Fix(), () => SelectedFixableError is { IsFixable: true });
        }

        protected override void OnSelectedErrorChanged()
        {
            base.OnSelectedErrorChanged();
            OnPropertyChanged(nameof(SelectedFixableError));
        }

        private ReportArguments Arguments => new ReportArguments(ReportType.Common, _segmentViewSettings.TagMode);

        protected override void GenerateReport() => _reportManager.CreateReport(Arguments);

        protected override void GenerateReportByLanguages() => _reportManager.CreateReportByLanguages(Arguments);

        protected override bool CanCreateReport() => _reportManager.CanCreateReport(ReportType.Common);

        // Copying is offered only while an error is selected.
        protected override List<KeyValuePair<string, string>> GetAdditionCopyInfo() =>
            new List<KeyValuePair<string, string>> { new(Presentation.Resources.ReportContent.Description, SelectedError.Kind.Message) };
    }
}
