/*
 * Keeps only errors whose IsProtected is false, so protected errors are removed from the results.
 */
using Soltenor.Core.Checking.Errors;

namespace Soltenor.Presentation.Report.ViewModels.ErrorFilters
{
    internal class ProtectedErrorFilter<T> : BaseErrorFilter<T>
        where T : CheckError
    {
        public ProtectedErrorFilter() : base(e => !e.IsProtected) { }
    }
}
