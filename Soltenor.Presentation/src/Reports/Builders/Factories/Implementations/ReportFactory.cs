/*
 * Builds report domain objects for the composition container, passing each one the system
 * utilities that were injected when the factory was composed.
 */
using System.ComponentModel.Composition;
using Soltenor.Presentation.Reports.Builders.Factories.Interfaces;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.System;

namespace Soltenor.Presentation.Reports.Builders.Factories.Implementations
{
    /// <summary>
    /// Registers this class with MEF as the implementation of the report factory contract.
    /// </summary>
    [Export(typeof(IReportFactory))]
    class ReportFactory : IReportFactory
    {
        private readonly ISystemUtils _systemUtils;

        /// <summary>
        /// MEF calls this constructor and supplies the system utilities from the container.
        /// </summary>
        [ImportingConstructor]
        public ReportFactory(ISystemUtils systemUtils)
        {
            _systemUtils = systemUtils;
        }

        /// <summary>
        /// Both overloads give each new report the shared system utilities; only this one passes a
        /// template.
        /// </summary>
        public IReport Create(ReportType type, string template)
        {
            return new Domain.Reports.Report(type, template, _systemUtils);
        }

        public IReport Create(ReportType type)
        {
            return new Domain.Reports.Report(type, _systemUtils);
        }
    }
}
