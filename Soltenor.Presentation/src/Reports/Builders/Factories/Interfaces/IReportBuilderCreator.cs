/*
 * States the ReportType it handles and creates a report builder from a TQAResult.
 */
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Interfaces;
using Soltenor.Presentation.TQA.Services;

namespace Soltenor.Presentation.Reports.Builders.Factories.Interfaces
{
    public interface IReportBuilderCreator
    {
        ReportType ReportType { get; }

        IReportBuilder CreateBuilder(TQAResult tqa);
    }
}
