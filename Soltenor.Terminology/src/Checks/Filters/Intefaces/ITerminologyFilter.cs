/*
 * Contract for a filter that acts on a translation unit view and returns nothing.
 */
using Soltenor.Terminology.Domain.Criterias;
using Soltenor.Terminology.Domain.TranslationUnits;

namespace Soltenor.Terminology.Checks.Filters.Intefaces
{
    public interface ITerminologyFilter
    {
        void Apply(TranslationUnitView view);
    }
}
