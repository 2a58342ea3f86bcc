using System;
using System.Threading.Tasks;

namespace Soltenor.Presentation.Report
{
    /// <summary>
    /// Runs the active check parts over the loaded files into the error storage, and prepares a search.
    /// </summary>
    public interface ICheckReportService
    {
        bool AreChecksActive { get; }

        bool AreErrorsFounded { get; }

        /// <summary>
        /// Runs the checks under progress; once they end, <paramref name="onChecked"/> prepares the report.
        /// False when the run was cancelled or failed.
        /// </summary>
        Task<bool> RunChecks(Func<Task> onChecked);

        void RunSearch();
    }
}
