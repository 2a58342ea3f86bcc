/*
 * Keeps only errors with IsIgnored set, so errors that are not ignored are dropped.
 */
using Soltenor.Core.Checking.Errors;

namespace Soltenor.Presentation.Report.ViewModels.ErrorFilters
{
    internal class UnignoredErrorFilter<T> : BaseErrorFilter<T>
        where T : CheckError
    {
        public UnignoredErrorFilter() : base(e => e.IsIgnored) { }
    }
}
