/*
 * Supplies the builder for search reports. It ignores the TQA result it receives and returns the
 * builder instance imported in its constructor, after resetting that builder's search results to
 * an empty list.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Soltenor.Core.Checking.Services;
using Soltenor.Presentation.Reports.Builders.Factories.Interfaces;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Implementations;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Interfaces;
using Soltenor.Presentation.TQA.Services;
using Soltenor.Core.Segments;
using Soltenor.Presentation.Domain.Reports;

namespace Soltenor.Presentation.Reports.Builders.Factories.Implementations;

[Export(typeof(IReportBuilderCreator))]
class SearchResultBuilderCreator : ReportBuilderCreator
{
    private readonly SearchResultReportBuilder _builder;

    public override ReportType ReportType => ReportType.Search;

    [ImportingConstructor]
    public SearchResultBuilderCreator(IErrorStorage errorStorage, SearchResultReportBuilder builder) : base(errorStorage)
    {
        _builder = builder;
    }

    /// <summary>
    /// Every call returns the same object held in _builder. A later call therefore replaces the
    /// results list seen by anyone already holding that builder.
    /// </summary>
    public override IReportBuilder CreateBuilder(TQAResult tqa)
    {
        _builder.SearchResults = new List<SearchTuViewModel>();

        return _builder;
    }
}
