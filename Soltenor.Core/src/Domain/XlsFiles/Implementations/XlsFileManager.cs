/*
 * Opens an existing spreadsheet as an IXlsFile, choosing the DevExpress document format from the
 * file extension. The file is opened for reading with ReadWrite sharing, so another process may
 * still hold it open for writing. The chosen format is passed to the wrapper for saving.
 */
using System;
using System.ComponentModel.Composition;
using DevExpress.Spreadsheet;
using Soltenor.Core.Domain.XlsFiles.Interfaces;
using Pri.LongPath;

namespace Soltenor.Core.Domain.XlsFiles.Implementations
{
    [Export(typeof(IXlsFileManager))]
    class XlsFileManager : IXlsFileManager
    {
        public IXlsFile Create(string path)
        {
            var workbook = new Workbook();
            using (var fs = File.Open(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
            {
                var format = GetDocumentFormat(path);
                workbook.LoadDocument(fs, format);
                return new XlsFileWrapper(workbook,format);
            }
        }

        private DocumentFormat GetDocumentFormat(string path)
        {
            var pathEndsWith = System.StringComparison.InvariantCultureIgnoreCase;

            // The comparison ignores case, so "Book.XLSX" maps to OpenXml. ".xls" does not match
            // "a.xlsx", because EndsWith compares the whole suffix.
            if (path.EndsWith(".xls", pathEndsWith))
            {
                return DocumentFormat.Xls;
            }

            if (path.EndsWith(".xlsx", pathEndsWith))
            {
                return DocumentFormat.OpenXml;
            }

            if (path.EndsWith(".xlsm", pathEndsWith))
            {
                return DocumentFormat.Xlsm;
            }

            // Any other extension, such as .csv, throws before the workbook is loaded.
            throw new Exception("Unknown document format");
        }
    }
}
