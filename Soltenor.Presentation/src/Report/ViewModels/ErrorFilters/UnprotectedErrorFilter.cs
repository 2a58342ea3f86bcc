/*
 * Keeps only errors with IsProtected set, so errors that are not protected are dropped.
 */
using Soltenor.Core.Checking.Errors;

namespace Soltenor.Presentation.Report.ViewModels.ErrorFilters
{
    internal class UnprotectedErrorFilter<T> : BaseErrorFilter<T>
        where T : CheckError
    {
        public UnprotectedErrorFilter() : base(e => e.IsProtected) { }
    }
}
