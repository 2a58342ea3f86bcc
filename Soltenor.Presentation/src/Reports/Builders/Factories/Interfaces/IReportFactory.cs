/*
 * Creates an IReport of a given type, optionally from a named template.
 */
using Soltenor.Presentation.Domain.Reports;

namespace Soltenor.Presentation.Reports.Builders.Factories.Interfaces
{
    public interface IReportFactory
    {
        IReport Create(ReportType type, string template);

        IReport Create(ReportType type);
    }
}
