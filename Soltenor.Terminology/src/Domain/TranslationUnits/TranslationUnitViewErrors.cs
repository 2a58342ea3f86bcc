/*
 * Pairs a translation unit view with the terminology errors found for it.
 */
using System.Collections.Generic;
using Soltenor.Core.Checking.Errors;

namespace Soltenor.Terminology.Domain.TranslationUnits
{
    public class TranslationUnitViewErrors
    {
        public TranslationUnitView TranslationUnitView { get; set; }

        public List<TerminologyError> Errors { get; set;}
    }
}
