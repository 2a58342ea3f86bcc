/*
 * Base for error filters: each subclass passes a predicate that picks the errors to keep. Filter
 * returns the matching errors as a fully built list rather than a deferred query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Checking.Errors;

namespace Soltenor.Presentation.Report.ViewModels.ErrorFilters
    {
    internal abstract class BaseErrorFilter<T> : IErrorFilter<T>
        where T : CheckError
        {
        protected readonly Func<T, bool> _predicate;

        protected BaseErrorFilter(Func<T, bool> predicate)
        {
            _predicate = predicate;
        }

        public IEnumerable<T> Filter(IEnumerable<T> errors)
        {
            return errors.Where(_predicate).ToList();
        }
    }
}
