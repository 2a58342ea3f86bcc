/*
 * Wraps a loaded workbook so that cell values can be written and the workbook saved in the format
 * it was loaded with. Writes go to the active worksheet. Save creates or overwrites the target
 * file through Pri.LongPath.
 */
using DevExpress.Spreadsheet;
using System.IO;
using Soltenor.Core.Domain.XlsFiles.Interfaces;

namespace Soltenor.Core.Domain.XlsFiles.Implementations
{
    internal class XlsFileWrapper : IXlsFile
    {
        public XlsFileWrapper(IWorkbook workBook, DocumentFormat format)
        {
            _workBook = workBook;
            _format = format;
        }

        public void WriteCellValue(int row, int column, object value)
        {
            Range range = _workBook.Worksheets.ActiveWorksheet[row, column];
            range.SetValue(value);
        }

        public void Save(string path)
        {
            // FileMode.Create truncates an existing file, so the earlier contents at that path are
            // replaced.
            using (FileStream fs = Pri.LongPath.File.Open(path, FileMode.Create))
            {
                _workBook.SaveDocument(fs, _format);
            }
        }

        private readonly IWorkbook _workBook;
        private readonly DocumentFormat _format;
    }
}
