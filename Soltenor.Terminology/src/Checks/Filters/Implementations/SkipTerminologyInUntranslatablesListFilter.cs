/*
 * Drops source term occurrences that fall inside an occurrence of an untranslatable word or phrase
 * containing the term, so such terms are not checked. Terms left with no occurrences are removed
 * from the view.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Segments;
using Soltenor.Terminology.Checks.Filters.Intefaces;
using Soltenor.Terminology.Checks.Services.Interfaces;
using Soltenor.Terminology.Domain.TranslationUnits;

namespace Soltenor.Terminology.Checks.Filters.Implementations
{
    internal class SkipTerminologyInUntranslatablesListFilter : ITerminologyFilter
    {
        private readonly IWordFinder _wordFinder;
        /// <summary>
        /// This list is used exactly as given; TerminologyCheckFactory decides its casing.
        /// </summary>
        private readonly List<string> _untranslatables;

        public SkipTerminologyInUntranslatablesListFilter(IWordFinder wordFinder, List<string> untranslatables)
        {
            _wordFinder = wordFinder;
            _untranslatables = untranslatables;
        }

        public void Apply(TranslationUnitView view)
        {           
            var toRemove = new List<Domain.Terms.TermRanges>(view.TermRanges.Count);
            foreach (var terminology in view.TermRanges)
            {
                // The match is an ordinal, case-insensitive substring test, so term 'net' selects
                // untranslatable 'DotNet'.
                var untranslatablesContainTerminology = _untranslatables.Where(
                    x => x.IndexOf(terminology.Term.Normalized.SourceTerm, System.StringComparison.OrdinalIgnoreCase) >= 0);

                foreach (var untranslatable in untranslatablesContainTerminology)
                {
                    // The view decides from the untranslatable itself whether it must be found on
                    // word bounds.
                    var ranges = _wordFinder.FindRanges(view.SourceView, untranslatable, view.GetSourceWordBounds(untranslatable)).ToList();

                    terminology.Ranges.RemoveAll(x => ranges.Any(r => r.Contains(x)));

                    // A term emptied earlier is added again for each later matching
                    // untranslatable; the duplicates in toRemove do no harm to RemoveAll.
                    if (terminology.Ranges.Count == 0)
                        toRemove.Add(terminology);
                }
            }

            view.TermRanges.RemoveAll(toRemove.Contains);
        }
    }
}
