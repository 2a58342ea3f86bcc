/*
 * Reads a whole delimited text file, picks one delimiter character by checking the first line, and
 * yields arrays of cell strings. Parse drives the steps in order. It cuts the text at line breaks,
 * then glues the pieces back with "\n" until the quotes balance and the delimiter appears. It
 * splits each joined row at delimiters outside quotes, and strips quoting from each cell in three
 * passes. The chosen delimiter sits in a field that the completion and splitting helpers read, so
 * Parse must set it before they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.System;

namespace Soltenor.Core.Infrastructure.Parsers.Implementations
{
    /// <summary>
    /// Splits delimited text into cell rows, on the first of the given delimiters that the first
    /// line holds (the first delimiter when it holds none).
    /// </summary>
    internal class CsvParser : Parser
    {
        /// <summary>
        /// Cells containing either character get their outer quotes trimmed whatever delimiter was
        /// chosen, so a tab-split cell holding a comma is trimmed too.
        /// </summary>
        private static char[] _specialCharacters = new[] { ',', ';' };

        private readonly ISystemUtils _systemUtils;
        private readonly string[] _delimeters;
        /// <summary>
        /// Set at the start of each Parse call and read by IsRowCompleted and GetSplitIndexes.
        /// </summary>
        private char _delimeter;

        public override bool IsAutoMappingEnabled
        {
            get { return true; }
        }

        public CsvParser(string importPath, ILanguageService languageService, ISystemUtils systemUtils, string[] delimeters)
            : base(importPath, languageService)
        {
            _delimeters = delimeters;
            _systemUtils = systemUtils;
        }

        public override IEnumerable<string[]> Parse()
        {
            var data = _systemUtils.File.ReadAllText(_importPath);
            var firstLine = data.Split('\r', '\n')[0];
            // Only the first character of each delimiter string counts. For { ";", "," } and first
            // line a,b there is no ';' but there is a ',', so ',' is chosen.
            _delimeter = _delimeters.Select(d => d[0]).FirstOrDefault(d => firstLine.IndexOf(d) >= 0);
            // When no candidate is in the first line, FirstOrDefault gives '\0' and the first
            // delimiter is used; First throws on an empty array.
            if (_delimeter == default(char)) _delimeter = _delimeters.First()[0];

            var predefinedRows = this.DevideIntoPreliminaryRows(data);

            var rows = this.PutTogetherIntoFinishedRows(predefinedRows);
            // ProcessRow runs lazily, as the caller enumerates the result.
            return rows.Select(ProcessRow);
        }

        private List<string> DevideIntoPreliminaryRows(string data)
        {
            // If the platform newline occurs, the text is split on it; otherwise it is split on
            // each single '\r' or '\n'. Empty pieces are dropped either way, so blank lines
            // vanish.
            if (Regex.IsMatch(data, Environment.NewLine))
            {
                return Regex.Split(data, Environment.NewLine).Where(r => !string.IsNullOrEmpty(r)).ToList();
            }

            return Regex.Split(data, @"[\r\n]").Where(r => !string.IsNullOrEmpty(r)).ToList();
        }

        private List<string> PutTogetherIntoFinishedRows(List<string> predefinedRows)
        {
            var rows = new List<string>();
            var row = string.Empty;

            foreach (var predefinedRow in predefinedRows)
            {
                // Pieces of a quoted multi-line cell are rejoined with "\n" whatever break the
                // file used: a;"x and y";b become a;"x\ny";b, whose two quotes balance.
                row += string.IsNullOrEmpty(row) ? predefinedRow : "\n" + predefinedRow;

                if (IsRowCompleted(row))
                {
                    rows.Add(row);
                    row = string.Empty;
                }
            }

            // Text still held in row after the last piece, such as a row with unbalanced quotes,
            // is not added.
            return rows;
        }

        private bool IsRowCompleted(string row)
        {
            var quotesUnclosed = false;

            for (var i = 0; i < row.Length; i++)
            {
                if (row[i] == '"')
                {
                    quotesUnclosed = !quotesUnclosed;
                }
            }

            // Needs an even quote count and at least one delimiter, so a line with no delimiter
            // stays open and is joined to the next piece.
            return !quotesUnclosed && row.Contains(_delimeter);
        }

        private string[] ProcessRow(string row)
        {
            var splitIndexes = this.GetSplitIndexes(row);
            var previousCellEnd = 0;

            var cells = new List<string>();
            
            foreach (var splitIndex in splitIndexes)
            {
                // Each cell runs from just after the previous delimiter to the next one, so two
                // adjacent delimiters give an empty cell.
                cells.Add(row.Substring(previousCellEnd, splitIndex - previousCellEnd));
                previousCellEnd = splitIndex + 1;
            }
            // For a;b; the splits are at 1 and 3, giving a and b; previousCellEnd is then 4, equal
            // to the length, so no trailing empty cell is added.
            if(previousCellEnd != row.Length)
            {
                cells.Add(row.Substring(previousCellEnd));
            }

            return cells
                .Select(this.RemoveQuotesEscaping)
                .Select(this.RemoveEndLineEscaping)
                .Select(this.RemoveSpecialCharsEscaping).ToArray();
        }

        private List<int> GetSplitIndexes(string row)
        {
            var splitIndexes = new List<int>();
            var quotesUnclosed = false;
            
            for (var i = 0; i < row.Length; i++)
            {
                var character = row[i];

                if (character == '"')
                {
                    // A doubled quote toggles twice and leaves the state unchanged.
                    quotesUnclosed = !quotesUnclosed;
                }

                if (character == _delimeter && !quotesUnclosed)
                {
                    splitIndexes.Add(i);
                }
            }

            return splitIndexes;
        }

        private string RemoveQuotesEscaping(string line)
        {
            var row = line;

            // Matches only a quote with quotes on both sides, the middle of a run of three.
            var escapedSequences = Regex.Matches(row, @"(?<=\"")\""(?=\"")").OfType<Match>().Where(m => m.Length != 0);

            // Working from the last match backward, and removing the later neighbour first, keeps
            // the remaining indexes valid. """x""" matches at 1 and 5 and becomes "x".
            foreach (var sequenceMatch in escapedSequences.Reverse().ToList())
            {
                row = row.Remove(sequenceMatch.Index + 1, 1);
                row = row.Remove(sequenceMatch.Index - 1, 1);
            }
            
            return row;
        }

        private string RemoveEndLineEscaping(string line)
        {
            var row = line;

            if (row.Contains("\n"))
            {
                // A cell that spans lines loses all leading and trailing quote characters.
                row = row.Trim('"');
            }

            return row;
        }

        private string RemoveSpecialCharsEscaping(string line)
        {
            var row = line;

            if (_specialCharacters.Any(c => row.Contains(c)))
            {
                row = row.Trim('"');
            }

            return row;
        }
    }
}
