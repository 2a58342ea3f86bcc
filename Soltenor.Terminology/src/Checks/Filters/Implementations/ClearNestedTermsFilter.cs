/*
 * Removes term occurrences that lie inside an occurrence of a longer term whose source text
 * contains them, so only the outer match is kept. The view's term list is edited in place, and
 * terms left with no occurrences are dropped from it.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Terminology.Checks.Filters.Intefaces;
using Soltenor.Terminology.Domain.TranslationUnits;

namespace Soltenor.Terminology.Checks.Filters.Implementations
{
    class ClearNestedTermsFilter : ITerminologyFilter
    {
        public void Apply(TranslationUnitView view)
        {
            // Mark terminology for removal if its range is contained in other terminology
            var toRemove = new List<Domain.Terms.TermRanges>(view.TermRanges.Count);
            foreach (var terminology in view.TermRanges)
            {
                // This query is deferred, so it is re-evaluated for each range tested below.
                // Example: for term 'file', the ranges of term 'file name' qualify, because that
                // source text contains 'file' and differs from it.
                var overRanges = from x in view.TermRanges
                    where x.Term.Normalized.SourceTerm != terminology.Term.Normalized.SourceTerm
                    where x.Term.Normalized.SourceTerm.Contains(terminology.Term.Normalized.SourceTerm)
                    from r in x.Ranges
                    select r;

                // Only the first sub-range of each occurrence is compared: it must be the same
                // element by reference and lie within the outer range's start and end.
                // String.Contains above is ordinal and case-sensitive.
                terminology.Ranges.RemoveAll(x => overRanges.Any(r => ReferenceEquals(r.Ranges[0].Element, x.Ranges[0].Element) 
                                                                      && r.Ranges[0].Start <= x.Ranges[0].Start
                                                                      && x.Ranges[0].End <= r.Ranges[0].End));

                if (terminology.Ranges.Count == 0)
                    toRemove.Add(terminology);
            }

            // Removal happens after the loop because a List cannot be changed while it is being
            // enumerated.
            view.TermRanges.RemoveAll(toRemove.Contains);
        }
    }
}
