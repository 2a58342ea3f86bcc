/*
 * Provides a header search command that runs a report search and opens the report window on its
 * search content. The command is enabled only when files are loaded and none are still loading.
 * Executing it asks the report service to run the search, fetches the report view for
 * SearchReplace, triggers that view's find command, and then shows it through the base class.
 */
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Prism.Commands;
using Soltenor.Presentation.Resources;
using Soltenor.Presentation.UI.Services.Interfaces;
using Soltenor.Utilities.Logs;

namespace Soltenor.Presentation.Report.ViewModels
{
    [Export]
    public class HeaderSearchViewModel : BaseReportViewModel
    {
        private readonly ICheckReportService _reportService;

        public RelayCommand SearchCommand { get; private set; }

        [ImportingConstructor]
        public HeaderSearchViewModel(IBlFileService blFileService,
            IWindowViewService windowViewService,
            IMessageService messageService,
            ICheckReportService reportService,
            ILogger logger) : base( blFileService, windowViewService, messageService, logger)
        {
            _reportService = reportService;
            InitializeCommands();
        }
        
        private void InitializeCommands()
        {
            SearchCommand = new RelayCommand(ShowSearch, () => !_blFileService.IsLoadingFiles && _blFileService.GetLoadedFiles().Any());
        }

        private void ShowSearch()
        {
            // The search is prepared before the report view opens, and the view opens on its search tab.
            _reportService.RunSearch();
            var reportWindow = _windowViewService.GetReportView(ReportContent.SearchReplace);
            (reportWindow as ReportWindow)?.Report?.FindCommand.Execute(null);
            ShowReportView(reportWindow);
        }
    }
}
