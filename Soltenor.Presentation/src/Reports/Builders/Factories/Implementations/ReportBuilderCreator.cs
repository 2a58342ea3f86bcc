/*
 * Base for report builder creators: each subclass states the ReportType it serves and builds an
 * IReportBuilder for a TQA result.
 */
using Soltenor.Core.Checking.Services;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Reports.Builders.Factories.Interfaces;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Interfaces;
using Soltenor.Presentation.TQA.Services;

namespace Soltenor.Presentation.Reports.Builders.Factories.Implementations {
	public abstract class ReportBuilderCreator : IReportBuilderCreator {
		protected readonly IErrorStorage _errorStorage;
		/// <summary>
		/// Each concrete creator shown returns a fixed value here.
		/// </summary>
		public abstract ReportType ReportType { get; }
		public abstract IReportBuilder CreateBuilder(TQAResult tqa);

		protected ReportBuilderCreator(IErrorStorage errorStorage) {
			_errorStorage = errorStorage;
		}
	}
}
