/*
 * Keeps only errors whose IsIgnored is false, removing ignored errors from a sequence.
 */
using Soltenor.Core.Checking.Errors;

namespace Soltenor.Presentation.Report.ViewModels.ErrorFilters
{
    internal class IgnoredErrorFilter<T> : BaseErrorFilter<T>
        where T : CheckError
    {
        public IgnoredErrorFilter() : base(e => !e.IsIgnored) { }
    }
}
