/*
 * Contract for writing a list of glossary terms to the file at the given path.
 */
using System.Collections.Generic;

using Soltenor.Core.AppSettings.Models;

using Soltenor.Terminology.Domain.Glossaries;

namespace Soltenor.Terminology.Glossaries
{
    public interface IExportGlossaryManager
    {
        void ExportGlossary(List<Term> terms, string filepath);
    }
}
