/*
 * Creates the full report's builder by combining the builders of every error-report creator that
 * MEF supplies. The container injects all IErrorReportBuilderCreator exports at construction. Each
 * CreateBuilder call asks each of those creators for a builder for the same TQA result. It passes
 * those that are IErrorReportBuilder to a new FullReportBuilder.
 */
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.Checking.Services;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Reports.Builders.Factories.Implementations;
using Soltenor.Presentation.Reports.Builders.Factories.Interfaces;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Implementations;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Interfaces;
using Soltenor.Presentation.TQA.Services;

namespace Soltenor.Presentation.Reports.Builders.Factories.Implementations {
	[Export(typeof(IReportBuilderCreator))]
	internal class FullReportBuilderCreator : ReportBuilderCreator {
		readonly IReportFactory _reportFactory;
		readonly IErrorReportBuilderCreator[] _childrenBuildersCreators;
		public override ReportType ReportType => ReportType.Full;

		[ImportingConstructor]
		public FullReportBuilderCreator(IErrorStorage errorStorage,
		                                IReportFactory reportFactory,
		                                [ImportMany] IErrorReportBuilderCreator[] childrenBuildersCreators)
			: base(errorStorage) {
			_reportFactory = reportFactory;
			_childrenBuildersCreators = childrenBuildersCreators;
		}

		public override IReportBuilder CreateBuilder(TQAResult tqa) {
			// OfType drops any child builder that is not an IErrorReportBuilder, so that creator
			// adds nothing to the report. Order follows the imported array.
			var children = _childrenBuildersCreators.Select(x => x.CreateBuilder(tqa))
			                                        .OfType<IErrorReportBuilder>()
			                                        .ToList();
			// Each call makes a fresh builder.
			return new FullReportBuilder(_reportFactory, children);
		}
	}
}
