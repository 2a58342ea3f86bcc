/*
 * Returns the report builder registered for a given ReportType.
 */
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Interfaces;

namespace Soltenor.Presentation.Reports.Builders.Factories.Interfaces
{
    public interface IReportBuilderFactory
    {
        IReportBuilder GetBuilder(ReportType reportType);
    }
}
