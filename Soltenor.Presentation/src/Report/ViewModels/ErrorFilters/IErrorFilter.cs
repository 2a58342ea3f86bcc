/*
 * Filters a sequence of check errors of type T, which must derive from CheckError.
 */
using System.Collections.Generic;
using Soltenor.Core.Checking.Errors;

namespace Soltenor.Presentation.Report.ViewModels.ErrorFilters
{
    public interface IErrorFilter<T> where T : CheckError
    {
        IEnumerable<T> Filter(IEnumerable<T> errors);
    }
}
