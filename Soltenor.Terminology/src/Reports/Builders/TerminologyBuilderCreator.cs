/*
 * Supplies the terminology error report builder to the report system through MEF, under both the
 * error-report and general report creator contracts. A single injected TerminologyReportBuilder is
 * reused: every CreateBuilder call loads it with the terminology errors currently in error storage
 * and the given TQA result, then returns it. Each call therefore overwrites the Errors and TQA
 * left by the previous one.
 */
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.Checking.Services;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Reports.Builders.Factories.Implementations;
using Soltenor.Presentation.Reports.Builders.Factories.Interfaces;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Interfaces;
using Soltenor.Presentation.TQA.Services;

namespace Soltenor.Terminology.Reports.Builders
{
	[Export(typeof(IErrorReportBuilderCreator))]
	[Export(typeof(IReportBuilderCreator))]
	internal class TerminologyBuilderCreator : ErrorReportBuilderCreator
	{
		readonly TerminologyReportBuilder _builder;

		public override ReportType ReportType => ReportType.Terminology;

		[ImportingConstructor]
		public TerminologyBuilderCreator(IErrorStorage errorStorage, TerminologyReportBuilder builder)
			: base(errorStorage)
		{
			_builder = builder;
		}

		public override IReportBuilder CreateBuilder(TQAResult tqa)
		{
			// ToList takes a snapshot, so errors added to storage after this call do not show up
			// in this builder's report.
			_builder.Errors = _errorStorage.Get<Core.Checking.Errors.TerminologyError>().ToList();
			_builder.TQA = tqa;
			return _builder;
		}
	}
}
