/*
 * Carries the language pair that a check factory receives when creating a check.
 */
using Soltenor.Utilities.Languages;

namespace Soltenor.Core.Checking.Criterias
{
    public class CheckCriteria
    {
        public LanguagePair Languages { get; set; }
    }
}
