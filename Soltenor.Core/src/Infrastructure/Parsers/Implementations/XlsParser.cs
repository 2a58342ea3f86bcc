/*
 * Reads spreadsheet rows through the injected row reader, with at most 500 columns, then cuts
 * every row to the widest non-empty width found across all rows. Trailing columns that are empty
 * in every row are dropped as a result. Rows shorter than that width are left as they are, because
 * Take does not pad.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Domain.XlsFiles.Interfaces;
using Soltenor.Utilities.Languages;

namespace Soltenor.Core.Infrastructure.Parsers.Implementations
{
    internal class XlsParser : Parser
    {
        private readonly IXlsRowReader _rowReader;
        private const int MaxColumnsLimit = 500;

        public XlsParser(string importPath, ILanguageService languageService, IXlsRowReader rowReader) : base(importPath, languageService)
        {
            _rowReader = rowReader;
        }

        public override bool IsAutoMappingEnabled => true;

        public override IEnumerable<string[]> Parse()
        {
            var rows = _rowReader.ReadRows(_importPath, MaxColumnsLimit);
            if (rows.Count == 0)
                return rows;

            // For example, rows whose last filled cells sit at positions 3 and 5 give a width of
            // 5, and a 7-cell row is cut to 5.
            var length = rows.Max(LastNonEmptyCount);
            return rows.Select(x => x.Length == length ? x : x.Take(length).ToArray());
        }

        private static int LastNonEmptyCount(string[] cells)
        {
            var length = cells.Length;
            // Walks back over trailing null or empty cells; an entirely empty row gives 0.
            while (length > 0 && String.IsNullOrEmpty(cells[length - 1]))
                length--;
            return length;
        }
    }
}
