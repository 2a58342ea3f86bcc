/*
 * Supplies the Custom report's builder, exported through MEF under both creator interfaces. Each
 * CreateBuilder call fills one injected builder with the stored CustomError entries and the TQA
 * result, then returns it.
 */
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Reports.Builders.Factories.Implementations;
using Soltenor.Presentation.Reports.Builders.Factories.Interfaces;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Interfaces;
using Soltenor.Presentation.TQA.Services;

namespace Soltenor.Custom.Reports.Builders
{
    [Export(typeof(IReportBuilderCreator))]
    [Export(typeof(IErrorReportBuilderCreator))]
    internal class CustomBuilderCreator: ErrorReportBuilderCreator
    {
        /// <summary>
        /// Shared across calls, so each CreateBuilder call overwrites the Errors and TQA set by the
        /// previous one.
        /// </summary>
        private readonly CustomReportBuilder _builder;

        public override ReportType ReportType => ReportType.Custom;

        [ImportingConstructor]
        public CustomBuilderCreator(IErrorStorage errorStorage, CustomReportBuilder builder) :
            base(errorStorage)
        {
            _builder = builder;
        }

        public override IReportBuilder CreateBuilder(TQAResult tqa)
        {
            // ToList copies the errors present now; errors stored later reach the builder only on
            // another CreateBuilder call.
            _builder.Errors = _errorStorage.Get<CustomError>().ToList();
            _builder.TQA = tqa;

            return _builder;
        }
    }
}
