/*
 * Builds reports from arguments, either as one IReport or as a string-keyed dictionary of reports;
 * UniqueName and CanCreate describe the builder.
 */
using System.Collections.Generic;
using Soltenor.Presentation.Domain.Reports;

namespace Soltenor.Presentation.Reports.Builders.ReportBuilders.Interfaces
{
    public interface IReportBuilder
    {
        string UniqueName { get; }

        IReport Create(ReportArguments arguments);

        Dictionary<string, IReport> CreateByLanguages(ReportArguments arguments);

        bool CanCreate();
    }
}
