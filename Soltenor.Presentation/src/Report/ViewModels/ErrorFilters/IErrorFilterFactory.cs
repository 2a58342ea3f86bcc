/*
 * Builds the list of error filters for a CheckError type from a set of FilterConditions.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Soltenor.Core.Checking.Errors;

namespace Soltenor.Presentation.Report.ViewModels.ErrorFilters
{
    public interface IErrorFilterFactory
    {
        List<IErrorFilter<T>> GetFilters<T>(FilterConditions conditions) where T : CheckError;
    }
}
