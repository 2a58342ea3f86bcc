/*
 * Contract for importing a glossary in three steps: parse it, resolve column mappings from the
 * parsed data and criteria, then create terms from both.
 */
using System.Collections.Generic;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Terminology.Domain.Criterias;
using Soltenor.Terminology.Domain.Glossaries;

namespace Soltenor.Terminology.Glossaries.Intefaces
{
    public interface IImportGlossaryManager
    {
        ParsedGlossary Parse();

        List<GlossaryColumnsMappingModel> ResolveColumns(ParsedGlossary parsed, ImportGlossaryCriteria criteria);

        List<Term> CreateTerms(ParsedGlossary parsed, List<GlossaryColumnsMappingModel> mappings, ImportGlossaryCriteria criteria);
    }
}
