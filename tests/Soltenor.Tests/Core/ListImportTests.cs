/*
 * Checks that the parser IParserFactory picks for a path turns CSV, TBX and XLSX glossaries into
 * rows of string cells. Import materializes each parser's rows into a jagged array so they can be
 * compared by index.
 */
using System;
using System.IO;
using System.Linq;
using NPOI.XSSF.UserModel;
using Soltenor.Core.Infrastructure.Parsers.Interfaces;
using Xunit;
using Soltenor.Tests.Common;

namespace Soltenor.Tests.Core
{
    [Collection("Core")]
    public class ListImportTests
    {
        private static readonly ProgramComposition Core = ProgramComposition.Instance;

        /// <summary>
        /// Fixture files are read from data/core under the test assembly's base directory.
        /// </summary>
        private static string Data(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "core", name);

        private static string[][] Import(string path) => Core.Get<IParserFactory>().GetParser(path).Parse().ToArray();

        [Fact]
        public void CommaSeparatedGlossaryIsSplitIntoCells()
        {
            var rows = Import(Data("glossary.csv"));
            Assert.Equal(new[] { "English", "German" }, rows[0]);
            // The comma inside each term stays within its cell instead of splitting it.
            Assert.Equal(new[] { "Save, then close", "Speichern, dann schließen" }, rows[1]);
            Assert.Equal(new[] { "Cancel", "Abbrechen" }, rows[2]);
        }

        [Fact]
        public void TbxGlossaryGivesLanguagesThenTerms()
        {
            // Row 0 holds the languages, followed by one row per entry. Two terms of one language
            // in the same entry are joined with a newline, as "Datei\nAkte" shows.
            var rows = Import(Data("glossary.tbx"));
            Assert.Equal(3, rows.Length);
            Assert.Equal(new[] { "file", "Datei\nAkte" }, rows[1]);
            Assert.Equal(new[] { "folder", "Ordner" }, rows[2]);
        }

        [Fact]
        public void XlsxGlossaryGivesItsCells()
        {
            // The workbook is written at run time to a uniquely named temp file. The German cell
            // of "folder" is never created, yet the parser has to give "" for it so that rows
            // equal cells.
            var path = Path.Combine(Path.GetTempPath(), "glossary-" + Guid.NewGuid().ToString("N") + ".xlsx");
            var workbook = new XSSFWorkbook();
            var sheet = workbook.CreateSheet("Terms");
            var cells = new[] { new[] { "English", "German" }, new[] { "file", "Datei" }, new[] { "folder", "" } };
            for (var r = 0; r < cells.Length; r++)
            {
                var row = sheet.CreateRow(r);
                for (var c = 0; c < 2; c++)
                    if (cells[r][c] != "") row.CreateCell(c).SetCellValue(cells[r][c]);
            }
            using (var stream = File.Create(path)) workbook.Write(stream);

            var rows = Import(path);
            Assert.Equal(cells, rows);
        }
    }
}
