/*
 * Supplies the grammar report builder through MEF: the creator is exported under two contracts, is
 * given error storage and one builder by constructor injection, and on each request loads stored
 * grammar errors and the TQA result into that builder.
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

namespace Soltenor.Grammar.Reports.Builders
{
    [Export(typeof(IReportBuilderCreator))]    
    [Export(typeof(IErrorReportBuilderCreator))]    
    internal class GrammarBuilderCreator : ErrorReportBuilderCreator
    {
        private readonly GrammarReportBuilder _builder;       

        public override ReportType ReportType => ReportType.Grammar;

        [ImportingConstructor]
        public GrammarBuilderCreator(IErrorStorage errorStorage, GrammarReportBuilder builder)
            : base(errorStorage)
        {
            _builder = builder;
        }

        public override IReportBuilder CreateBuilder(TQAResult tqa)
        {
            // ToList copies the grammar errors held in storage at call time into a new list.
            _builder.Errors = _errorStorage.Get<GrammarError>().ToList();
            _builder.TQA = tqa;

            // Every call returns the same builder instance, so a later call replaces Errors and
            // TQA for every earlier caller.
            return _builder;
        }
    }
}
