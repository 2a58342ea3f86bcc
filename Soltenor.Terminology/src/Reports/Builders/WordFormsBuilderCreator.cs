/*
 * Registers the word forms report with the report system and returns one shared
 * WordFormsReportBuilder unchanged. Unlike the terminology creator, it loads nothing from error
 * storage into the builder and ignores the TQA result, because that report lists stored word forms
 * rather than errors.
 */
using System.ComponentModel.Composition;
using Soltenor.Core.Checking.Services;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Reports.Builders.Factories.Implementations;
using Soltenor.Presentation.Reports.Builders.Factories.Interfaces;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Interfaces;
using Soltenor.Presentation.TQA.Services;

namespace Soltenor.Terminology.Reports.Builders
{
	[Export(typeof(IReportBuilderCreator))]
	internal class WordFormsBuilderCreator : ReportBuilderCreator
	{
		readonly WordFormsReportBuilder _builder;

		public override ReportType ReportType => ReportType.WordForms;

		[ImportingConstructor]
		public WordFormsBuilderCreator(IErrorStorage errorStorage, WordFormsReportBuilder builder)
			: base(errorStorage)
		{
			_builder = builder;
		}

		public override IReportBuilder CreateBuilder(TQAResult tqa)
		{
			// The tqa argument is not used, so every call returns the same instance with no new
			// state.
			return _builder;
		}
	}
}
