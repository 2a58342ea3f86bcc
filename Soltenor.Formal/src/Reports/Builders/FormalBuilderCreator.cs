/*
 * Gives the report system the Formal report builder for the Common report type and fills it from
 * error storage just before it is used. Every CreateBuilder call returns the same imported
 * FormalReportBuilder.
 */
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Presentation.Reports.Builders.Factories.Implementations;
using Soltenor.Presentation.Reports.Builders.Factories.Interfaces;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Interfaces;
using Soltenor.Presentation.TQA.Services;

namespace Soltenor.Formal.Reports.Builders
{
    [Export(typeof(IErrorReportBuilderCreator))]
    [Export(typeof(IReportBuilderCreator))]
    internal class FormalBuilderCreator : ErrorReportBuilderCreator
    {
        private readonly FormalReportBuilder _builder;

        public override Presentation.Domain.Reports.ReportType ReportType => Presentation.Domain.Reports.ReportType.Common;

        [ImportingConstructor]
        public FormalBuilderCreator(IErrorStorage errorStorage, FormalReportBuilder builder)
            : base(errorStorage)
        {
            _builder = builder;
        }

        public override IReportBuilder CreateBuilder(TQAResult tqa)
        {
            // Each call overwrites the shared builder's errors with a fresh list of every stored
            // CommonError and sets its TQA result, so anyone still holding the builder sees the
            // new data.
            _builder.Errors = _errorStorage.Get<CommonError>().ToList();
            _builder.TQA = tqa;
            return _builder;
        }
    }
}
