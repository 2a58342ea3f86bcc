/*
 * Holds the raw result of parsing a glossary file: its path, row data, headers and preview rows,
 * plus flags for auto-mapping and a first-line setting.
 */
using System.Collections.Generic;

namespace Soltenor.Terminology.Domain.Glossaries
{
    public sealed class ParsedGlossary
    {
        /// <summary>
        /// Looks only at Lines, so Headers and Preview may be filled while this is still true.
        /// </summary>
        public bool IsEmpty => Lines == null || Lines.Count == 0;

        public string ImportPath { get; set; }

        public bool IsAutoMappingEnabled { get; set; }

        public bool IsFirstLineFiction { get; set; }

        public List<string[]> Lines { get; set; }

        public List<string> Headers { get; set; }

        public List<List<string>> Preview { get; set; }
    }
}
