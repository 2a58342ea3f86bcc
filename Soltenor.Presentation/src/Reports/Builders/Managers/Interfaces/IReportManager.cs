/*
 * Checks report availability by type and creates a single or per-language report, with a switch
 * for including ignored errors.
 */
using Soltenor.Presentation.Domain.Reports;

namespace Soltenor.Presentation.Reports.Builders.Managers.Interfaces
{
    public interface IReportManager
    {
        bool CanCreateReport(ReportType type);

        void CreateReport(ReportArguments arguments);

        void CreateReportByLanguages(ReportArguments arguments);

        bool IncludeIgnoredErrors { get; set; }
    }
}
