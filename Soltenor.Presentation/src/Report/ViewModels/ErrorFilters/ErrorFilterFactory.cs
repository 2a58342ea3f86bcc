/*
 * Turns the four show flags into filters. Each flag left false adds the filter whose predicate
 * drops that category, so all flags true gives an empty list. For example, ShowIgnored false with
 * the rest true yields one filter that keeps only errors that are not ignored.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Soltenor.Core.Checking.Errors;

namespace Soltenor.Presentation.Report.ViewModels.ErrorFilters
{
    [Export(typeof(IErrorFilterFactory))]
    internal class ErrorFilterFactory : IErrorFilterFactory
    {
        public List<IErrorFilter<T>> GetFilters<T>(FilterConditions conditions) where T : CheckError
        {
            var filters = new List<IErrorFilter<T>>();

            if (!conditions.ShowIgnored) filters.Add(new IgnoredErrorFilter<T>());
            if (!conditions.ShowUnignored) filters.Add(new UnignoredErrorFilter<T>());
            if (!conditions.ShowProtected) filters.Add(new ProtectedErrorFilter<T>());
            if (!conditions.ShowUnprotected) filters.Add(new UnprotectedErrorFilter<T>());

            return filters;
        }
    }
}
