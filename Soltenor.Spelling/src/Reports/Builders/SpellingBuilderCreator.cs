/*
 * Hands out the spelling report builder for the Spelling report type. One injected
 * SpellingReportBuilder is kept, and each CreateBuilder call loads it with the spelling errors
 * currently held in the inherited error storage and the given TQA result before returning it.
 */
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.Checking.Services;
using Soltenor.Presentation.Reports.Builders.Factories.Implementations;
using Soltenor.Presentation.Reports.Builders.Factories.Interfaces;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Interfaces;
using Soltenor.Spelling.Reports.Builders;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.TQA.Services;

namespace Soltenor.Spelling.Reports.Builders
{
    [Export(typeof(IReportBuilderCreator))]
    [Export(typeof(IErrorReportBuilderCreator))]
    internal class SpellingBuilderCreator : ErrorReportBuilderCreator
    {
        private readonly SpellingReportBuilder _builder;

        public override ReportType ReportType
        {
            get { return ReportType.Spelling; }
        }

        [ImportingConstructor]
        public SpellingBuilderCreator(IErrorStorage errorStorage, SpellingReportBuilder builder) : base(errorStorage)
        {
            _builder = builder;
        }

        public override IReportBuilder CreateBuilder(TQAResult tqa)
        {
            // The same builder instance is returned on every call, so a later call overwrites
            // Errors and TQA on any builder handed out earlier; ToList fixes the error set at this
            // moment.
            _builder.Errors = _errorStorage.Get<Core.Checking.Errors.SpellingError>().ToList();
            _builder.TQA = tqa;
            return _builder;
        }
    }
}
