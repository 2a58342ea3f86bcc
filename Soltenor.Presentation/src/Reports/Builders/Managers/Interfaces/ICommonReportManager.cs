/*
 * Checks whether a report type can be produced and creates a report from arguments and a typed
 * item list, either as one report or per language.
 */
using System.Collections.Generic;
using Soltenor.Presentation.Domain.Reports;

namespace Soltenor.Presentation.Reports.Builders.Managers.Interfaces
{
    public interface ICommonReportManager
    {
        bool CanCreateReport(ReportType reportType);

        void CreateReport<T>(ReportArguments arguments, List<T> reportItems);

        void CreateReportsByLanguages<T>(ReportArguments arguments, List<T> reportItems);
    }
}
