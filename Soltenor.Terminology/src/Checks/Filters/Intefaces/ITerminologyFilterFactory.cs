/*
 * Contract for building the terminology filters that apply to the given check criteria.
 */
using System.Collections.Generic;

using Soltenor.Terminology.Domain.Criterias;

namespace Soltenor.Terminology.Checks.Filters.Intefaces
{
    public interface ITerminologyFilterFactory
    {
        IEnumerable<ITerminologyFilter> GetFilters(TerminologyCheckCriteria criteria);
    }
}
