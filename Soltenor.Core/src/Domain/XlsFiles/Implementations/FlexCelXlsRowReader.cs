/*
 * Reads a spreadsheet with FlexCel into rows of strings. Each row is capped at maxColumns and at
 * the sheet's widest data column. Rows whose read values are all empty or whitespace are dropped.
 * Kept rows have their 1-based sheet row numbers appended to rowNumbers when it is given.
 * CellToString turns cells into text, and slots with no stored cell become empty strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using Soltenor.Core.Domain.XlsFiles.Interfaces;

namespace Soltenor.Core.Domain.XlsFiles.Implementations
{
    [Export(typeof(IXlsRowReader))]
    internal sealed class FlexCelXlsRowReader : IXlsRowReader
    {
        public List<string[]> ReadRows(string path, int maxColumns, List<int> rowNumbers = null)
        {
            var excelFile = new XlsFile(true);
            excelFile.Open(path);

            // For example, data spanning 10 columns with maxColumns 4 gives arrays of length 4,
            // and columns 5 onward are ignored.
            var maxColumnsToRead = Math.Min(excelFile.ColCountOnlyData, maxColumns);
            var rowCount = excelFile.RowCount;
            var rows = new List<string[]>(rowCount);

            for (int row = 1; row <= rowCount; row++)
            {
                var values = new string[maxColumnsToRead];
                bool hasAnyValue = false;
                int colCountInRow = excelFile.ColCountInRow(row);

                // col counts only stored cells in this row, and ColFromIndex maps it to the sheet
                // column. Gaps therefore stay null until filled below.
                for (int col = 1; col <= colCountInRow; col++)
                {
                    int actualColumnIndex = excelFile.ColFromIndex(row, col);
                    // Stops the row at the first stored cell past the limit, since the array has
                    // no slot for it.
                    if (actualColumnIndex > maxColumnsToRead)
                    {
                        break;
                    }

                    int xfIndex = -1;
                    var cellValue = excelFile.GetCellValueIndexed(row, col, ref xfIndex);
                    var stringValue = CellToString(cellValue);
                    values[actualColumnIndex - 1] = stringValue;
                    // A row of blanks, booleans or formula errors counts as empty, because all of
                    // them become empty strings.
                    hasAnyValue |= !string.IsNullOrWhiteSpace(stringValue);
                }

                if (hasAnyValue)
                {
                    for (int i = 0; i < maxColumnsToRead; i++)
                    {
                        if (values[i] == null)
                        {
                            values[i] = string.Empty;
                        }
                    }

                    rows.Add(values);
                    // Row numbers line up by index with the returned rows, since both are added
                    // together.
                    rowNumbers?.Add(row);
                }
            }

            return rows;
        }

        private static string CellToString(object value)
        {
            // A formula is replaced by its result before the type checks below.
            if (value is TFormula formula)
            {
                value = formula.Result;
            }

            if (value == null)
            {
                return string.Empty;
            }

            if (value is double doubleVal)
            {
                // Invariant culture gives a dot separator whatever the machine culture, for
                // example 1.5 rather than 1,5.
                return doubleVal.ToString(CultureInfo.InvariantCulture);
            }

            if (value is TRichString richString)
            {
                return richString.ToString();
            }

            if (value is bool || value is TFlxFormulaErrorValue)
            {
                return string.Empty;
            }

            return value.ToString();
        }
    }
}
