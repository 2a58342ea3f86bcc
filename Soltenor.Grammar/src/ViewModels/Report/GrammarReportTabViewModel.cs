using System.Collections.Generic;
using System.ComponentModel.Composition;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Messaging;
using Soltenor.Grammar.Resources;
using Soltenor.Presentation.CustomControls;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Report.ViewModels;
using Soltenor.Presentation.Reports.Builders.Managers.Interfaces;
using Soltenor.Presentation.UI.Services.Interfaces;

namespace Soltenor.Grammar.ViewModels.Report
{
    /// <summary>
    /// The grammar tab: the errors the grammar part found, each with its description and
    /// suggestions, and their Excel report.
    /// </summary>
    [Export]
    public class GrammarReportTabViewModel : ErrorsTabViewModel<GrammarError>
    {
        public override string HeaderInfo => GrammarMessages.ReportTabHeader;

        public override string ReportGrid => GrammarMessages.ReportGrid;

        [ImportingConstructor]
        public GrammarReportTabViewModel(GrammarPart part, IErrorStorage errorStorage, IClipboardService clipboardService, IWindowViewService windowViewService,
                                         IReportManager reportManager, ISegmentViewSettings segmentViewSettings, IEventBus eventBus)
            : base(part, errorStorage, clipboardService, windowViewService, reportManager, segmentViewSettings, eventBus)
        {
        }

        private ReportArguments Arguments => new ReportArguments(ReportType.Grammar, _segmentViewSettings.TagMode);

        protected override void GenerateReport() => _reportManager.CreateReport(Arguments);

        protected override void GenerateReportByLanguages() => _reportManager.CreateReportByLanguages(Arguments);

        protected override bool CanCreateReport() => _reportManager.CanCreateReport(ReportType.Grammar);

        // Copying is offered only while an error is selected; a grammar error's own description
        // says more than its kind, which all grammar errors share.
        protected override List<KeyValuePair<string, string>> GetAdditionCopyInfo() =>
            new List<KeyValuePair<string, string>> { new(Presentation.Resources.ReportContent.Description, SelectedError.Description) };
    }
}
