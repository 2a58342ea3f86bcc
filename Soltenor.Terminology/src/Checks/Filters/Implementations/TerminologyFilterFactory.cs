/*
 * Supplies the filters that trim a view's term occurrences before checking. The nested-terms
 * filter is always present and comes first. The untranslatables filter is added only when
 * untranslatable checks, correct-terms checking and the skip setting are all on and the list has
 * at least one word.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Terminology.Checks.Filters.Intefaces;
using Soltenor.Terminology.Checks.Services.Interfaces;
using Soltenor.Terminology.Domain.Criterias;

namespace Soltenor.Terminology.Checks.Filters.Implementations
{
    [Export(typeof (ITerminologyFilterFactory))]
    class TerminologyFilterFactory : ITerminologyFilterFactory
    {
        private readonly IWordFinder _wordFinder;

        [ImportingConstructor]
        public TerminologyFilterFactory(IWordFinder wordFinder)
        {
            _wordFinder = wordFinder;
        }

        public IEnumerable<ITerminologyFilter> GetFilters(TerminologyCheckCriteria criteria)
        {
            yield return new ClearNestedTermsFilter();

            // With an empty untranslatables list, no filter is built at all.
            if (criteria.IsUntranslatablesChecksEnabled 
                && criteria.Settings.CorrectTermsCheck.Value 
                && criteria.Settings.SkipTerminologyInUntranslatablesList.Value 
                && criteria.UntranslatableWords.Any())
            {
                yield return new SkipTerminologyInUntranslatablesListFilter(_wordFinder, criteria.UntranslatableWords);
            }
        }
    }
}
