/*
 * Returns the report builder for a requested report type from the set of imported creators. For
 * the six types that need it, a TQA result is calculated first. Every other type gets
 * TQAResult.PerfectPass.
 */
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Presentation.Reports.Builders.Factories.Interfaces;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Interfaces;
using Soltenor.Presentation.TQA;
using Soltenor.Presentation.TQA.Services;
using Soltenor.Presentation.Domain.Reports;

namespace Soltenor.Presentation.Reports.Builders.Factories.Implementations;

[Export(typeof(IReportBuilderFactory))]
class ReportBuilderFactory : IReportBuilderFactory
{
    private readonly IReportBuilderCreator[] _creators;
    private readonly ITQACalculationService _tQACalculationService;

    [ImportingConstructor]
    public ReportBuilderFactory(ITQACalculationService tQACalculationService,[ImportMany] IReportBuilderCreator[] creators)
    {
        _creators = creators;
        _tQACalculationService = tQACalculationService;
    }

    public IReportBuilder GetBuilder(ReportType reportType)
    {
        var tqa = TQAResult.PerfectPass;

        if (ShouldCalculateTQA(reportType))
        {
            tqa = _tQACalculationService.Calculate();
        }

        // Single throws unless exactly one imported creator reports this type, so each ReportType
        // needs a single exported creator.
        return _creators.Single(x => x.ReportType == reportType).CreateBuilder(tqa);
    }

    /// <summary>
    /// For example, Search falls to default and skips the calculation.
    /// </summary>
    private bool ShouldCalculateTQA(ReportType type)
    {
        switch (type)
        {
            case ReportType.Common:
            case ReportType.Consistency:
            case ReportType.Terminology:
            case ReportType.Spelling:
            case ReportType.Full:
            case ReportType.Grammar:
                return true;
            default:
                return false;
        }
    }
}
