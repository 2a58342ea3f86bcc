/*
 * Contract returning suggested ranges for a word in a view; the correct-terminology checker passes
 * its target case-sensitivity setting as the flag.
 */
using System.Collections.Generic;

using Soltenor.Terminology.Domain;
using Soltenor.Terminology.Domain.TranslationUnits;

namespace Soltenor.Terminology.Checks.Services.Interfaces
{
    public interface ISuggestionService
    {
        IEnumerable<SuggestionRange> GetSuggestion(TranslationUnitView view, string word, bool includeUpperForms);
    }
}
