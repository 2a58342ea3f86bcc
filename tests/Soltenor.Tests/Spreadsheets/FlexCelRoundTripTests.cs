/*
 * Writes a one-sheet workbook with FlexCel as .xls and as .xlsx, reads it back, and checks the
 * cells' places. Rows and columns count from 1, and the indexed reads pass over empty cells.
 */
using System.IO;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using Xunit;

namespace Soltenor.Tests.Spreadsheets
{
    public class FlexCelRoundTripTests
    {
        [Theory]
        [InlineData(".xls", TFileFormats.Xls)]
        [InlineData(".xlsx", TFileFormats.Xlsx)]
        public void WorkbookWrittenAndReadBackHoldsTheSameCells(string extension, TFileFormats format)
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);
            var written = new XlsFile(true);
            written.NewFile(1);
            written.ActiveSheet = 1;
            // Three cells on two rows, with row 1 skipping column 2, and a line break inside the
            // text of row 2.
            written.SetCellFromString(1, 1, "English", -1);
            written.SetCellFromString(1, 3, "Deutsch", -1);
            written.SetCellFromString(2, 2, "Haus\nGebäude", -1);
            using (var stream = File.Open(path, FileMode.Create)) written.Save(stream, format);

            var read = new XlsFile(path, true);
            // The file is deleted before the checks, so every read below works on what XlsFile has
            // already taken from it.
            File.Delete(path);
            int xf = -1;
            Assert.Equal(2, read.RowCount);
            // Column 3 is the furthest column holding data, even though row 1 has only two cells.
            Assert.Equal(3, read.ColCountOnlyData);
            Assert.Equal(2, read.ColCountInRow(1));
            // The second cell in use in row 1 is in column 3, as column 2 is empty there.
            Assert.Equal(3, read.ColFromIndex(1, 2));
            Assert.Equal("Deutsch", read.GetCellValueIndexed(1, 2, ref xf));
            // Row 2's only cell is its first indexed cell and sits in column 2.
            Assert.Equal(2, read.ColFromIndex(2, 1));
            Assert.Equal("Haus\nGebäude", read.GetCellValueIndexed(2, 1, ref xf));
        }
    }
}
