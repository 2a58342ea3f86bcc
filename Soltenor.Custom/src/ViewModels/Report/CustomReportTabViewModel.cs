/*
 * Adapts the shared errors tab to custom-check errors. It takes the tab header and grid names from
 * the custom resources. Report creation and the check for whether a report can be made go to the
 * report manager with the Custom report type. When a row is copied, the selected error's message
 * is added. Every injected service is passed straight to the base class.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Messaging;
using Soltenor.Custom.Resources;
using Soltenor.Presentation.CustomControls;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Report.ViewModels;
using Soltenor.Presentation.Reports.Builders.Managers.Interfaces;
using Soltenor.Presentation.UI.Services.Interfaces;

namespace Soltenor.Custom.ViewModels.Report
{
    /// <summary>
    /// The user-defined checks tab: the matches the custom part found, and their Excel report.
    /// </summary>
    [Export]
    public class CustomReportTabViewModel : ErrorsTabViewModel<CustomError>
    {
        public override string HeaderInfo => CustomReport.ReportTabHeader;

        public override string ReportGrid => CustomReport.ReportGrid;

        [ImportingConstructor]
        public CustomReportTabViewModel(CustomPart part, IErrorStorage errorStorage, IClipboardService clipboardService, IWindowViewService windowViewService,
                                        IReportManager reportManager, ISegmentViewSettings segmentViewSettings, IEventBus eventBus)
            : base(part, errorStorage, clipboardService, windowViewService, reportManager, segmentViewSettings, eventBus)
        {
        }

        protected override void GenerateReport()
        {
            // Each call puts the current tag mode of the segment view settings into the report
            // arguments.
            _reportManager.CreateReport(new ReportArguments(ReportType.Custom, _segmentViewSettings.TagMode));
        }

        protected override void GenerateReportByLanguages()
        {
            _reportManager.CreateReportByLanguages(new ReportArguments(ReportType.Custom, _segmentViewSettings.TagMode));
        }

        protected override bool CanCreateReport() => _reportManager.CanCreateReport(ReportType.Custom);

        protected override List<KeyValuePair<string, string>> GetAdditionCopyInfo()
        {
            var additionCopyInfo = new List<KeyValuePair<string, string>>();
            // With no row selected the list stays empty, so the copy gets no extra description
            // entry.
            if (SelectedError != null)
            {
                // The label comes from the shared report resources and the value is the message of
                // the selected error's kind.
                additionCopyInfo.Add(new KeyValuePair<string, string>(Presentation.Resources.ReportContent.Description, SelectedError.Kind.Message));
            }
            return additionCopyInfo;
        }
    }
}
