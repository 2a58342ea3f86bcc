/*
 * Holds the glossary import mode and whether the first row is skipped.
 */
using Soltenor.Terminology.Domain.Enums;

namespace Soltenor.Terminology.Domain.Criterias
{
    public class ImportGlossaryCriteria
    {
        public ImportGlossaryMode Mode { get; set; }

        public bool IgnoreTheFirstRow { get; set; }
    }
}
