/*
 * Supplies the pending-changes report builder whatever TQA result is given.
 */
using System.ComponentModel.Composition;
using Soltenor.Core.Checking.Services;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Reports.Builders.Factories.Interfaces;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Implementations;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Interfaces;
using Soltenor.Presentation.TQA.Services;

namespace Soltenor.Presentation.Reports.Builders.Factories.Implementations {
	[Export(typeof(IReportBuilderCreator))]
	internal class PendingChangesBuilderCreator : ReportBuilderCreator {
		/// <summary>
		/// Injected once by MEF and returned by every CreateBuilder call, so any state it holds is
		/// shared across all reports.
		/// </summary>
		readonly PendingChangesReportBuilder _builder;

		public override ReportType ReportType => ReportType.PendingChanges;

		[ImportingConstructor]
		public PendingChangesBuilderCreator(IErrorStorage errorStorage, PendingChangesReportBuilder builder)
			: base(errorStorage) {
			_builder = builder;
		}

		public override IReportBuilder CreateBuilder(TQAResult tqa) {
			// The tqa argument plays no part in the result.
			return _builder;
		}
	}
}
