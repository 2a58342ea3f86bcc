/*
 * Contract for moving glossary terms to and from files: async import that receives the existing
 * terms, export, merging of terms, and a check whether a file path is supported.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Soltenor.Core.AppSettings.Models;

using Soltenor.Terminology.Domain.Criterias;
using Soltenor.Terminology.Domain.Glossaries;

namespace Soltenor.Terminology.Glossaries.Intefaces
{
    public interface IExchangeGlossaryManager
    {
        Task<List<Term>> ImportAsync(string filepath, ImportGlossaryCriteria criteria, IReadOnlyCollection<Term> existingTerms);

        void Export(IEnumerable<Term> terms, string filepath);

        IEnumerable<Term> Merge(IEnumerable<Term> terms);

        bool IsFileSupported(string filePath);
    }
}
