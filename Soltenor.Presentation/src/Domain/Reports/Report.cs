/*
 * Wraps a FlexCel workbook, created blank or loaded from a template file, and writes it to disk.
 * Save first settles the final path, switching it to .xlsx when any sheet has more rows than the
 * limit. It then takes the format from that path's extension, colors every sheet tab, writes the
 * file and, if asked, starts it through the system utilities. Dispose only drops the workbook
 * reference.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System;
using System.IO;
using System.Linq;
using Soltenor.Utilities.System;

namespace Soltenor.Presentation.Domain.Reports {

    internal class Report : IReport, IDisposable {

        public ReportType Type { get; private set; }

        public ExcelFile WorkBook { get; private set; }

        private readonly ISystemUtils _systemUtils;

        public Report(ReportType type, string template, ISystemUtils systemUtils) {
            Type = type;
            _systemUtils = systemUtils;
            // A null or empty template gives a new workbook; any other value is loaded as a
            // template file.
            WorkBook = string.IsNullOrEmpty(template) ? new XlsFile(true) : new XlsFile(template, true);
        }

        public Report(ReportType type, ISystemUtils systemUtils) : this(type, null, systemUtils) { }

        public void Save(string fileName, bool openAfterSaving) {
            string reportPath = GetReportPath(fileName);
            // The format comes from the adjusted path, so a forced rename also switches the saved
            // format to Xlsx.
            var format = GetFormat(reportPath);
            ApplySheetTabColors();
            // FileMode.Create replaces any existing file at that path.
            using (var stream = Pri.LongPath.File.Open(reportPath, FileMode.Create)) {
                WorkBook.Save(stream, format);
            }
            if (openAfterSaving) {
                _systemUtils.Process.Start(reportPath);
            }
        }

        private void ApplySheetTabColors() {
            var color = TExcelColor.FromArgb(14838538);
            // The tab color can only be set on the active sheet, so each sheet is made active in
            // turn and the user's original selection is restored afterward.
            var activeSheetIndex = WorkBook.ActiveSheet;
            for (int i = 1; i <= WorkBook.SheetCount; i++) {
                WorkBook.ActiveSheet = i;
                WorkBook.SheetTabColor = color;
            }
            WorkBook.ActiveSheet = activeSheetIndex;
        }

        private TFileFormats GetFormat(string reportFileName) {
            var extension = _systemUtils.Path.GetExtension(reportFileName);
            // Any extension other than .xlsx, compared case-insensitively, saves as Xls.
            return extension.Equals(".xlsx", StringComparison.InvariantCultureIgnoreCase) ? TFileFormats.Xlsx : TFileFormats.Xls;
        }

        private string GetReportPath(string filename) {
            var reportFileName = filename;
            var extension = _systemUtils.Path.GetExtension(filename);
            // A name is changed only when it is not already .xlsx and some sheet exceeds the row
            // limit.
            if (!extension.Equals(".xlsx", StringComparison.InvariantCultureIgnoreCase) && ShouldUseXlsxForcibly() ) {
                reportFileName = ChangeFormat(filename);
            }
            return reportFileName;
        }

        private static string ChangeFormat(string path) {
            var length = path.Length;
            // Replaces the last three characters, so "report.xls" (length 10) becomes "report."
            // plus "xlsx", giving "report.xlsx".
            return path.Remove(length - 3, 3) + "xlsx";
        }

        private const int MaxRowCountInSingleSheet = 65535;

        private bool ShouldUseXlsxForcibly() => GetMaxRows() > MaxRowCountInSingleSheet;

        /// <summary>
        /// Sheets are numbered from 1 here, matching the loop in ApplySheetTabColors.
        /// </summary>
        private int GetMaxRows() => Enumerable.Range(1, WorkBook.SheetCount).Max(x => WorkBook.GetRowCount(x));

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool _isDisposed;

        protected virtual void Dispose(bool disposing) {
            if (_isDisposed) {
                return;
            }
            if (disposing) {
                WorkBook = null;
            }
            _isDisposed = true;
        }

    }

}
