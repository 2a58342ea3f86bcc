/*
 * Bundles terminology check options: a flag enabling untranslatable-word checks, the list of those
 * words, and the terminology settings.
 */
using System.Collections.Generic;
using Soltenor.Core.AppSettings.SpecificSettings.Terminologies;

namespace Soltenor.Terminology.Domain.Criterias
{
    public class TerminologyCheckCriteria
    {
        public bool IsUntranslatablesChecksEnabled { get; set; }

        public List<string> UntranslatableWords { get; set; }

        public TerminologySettings Settings { get; set; }
    }
}
