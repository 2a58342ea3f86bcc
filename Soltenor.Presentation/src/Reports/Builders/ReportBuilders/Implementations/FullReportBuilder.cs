/*
 * Combines the reports of every error builder whose CanCreate is true into one workbook. Each
 * builder's report is produced, and its first sheet is appended together with its name and images.
 * A blank starter sheet is removed at the end. Per-language output is not produced:
 * CreateByLanguages returns an empty dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Reports.Builders.Factories.Interfaces;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Interfaces;

namespace Soltenor.Presentation.Reports.Builders.ReportBuilders.Implementations
{
    public class FullReportBuilder : IReportBuilder
    {
        private readonly IReportFactory _reportFactory;
        readonly List<IErrorReportBuilder> _errorReportBuilders;

        public string UniqueName { get { return "Report"; } }
        public bool ExistActiveItems { get { return true; } }

        public FullReportBuilder(IReportFactory reportFactory, List<IErrorReportBuilder> errorReportBuilders)
        {
            _reportFactory = reportFactory;
            _errorReportBuilders = errorReportBuilders;
        }

        public IReport Create(ReportArguments arguments)
        {
            var enabledErrorReportBuilders = _errorReportBuilders.Where(x => x.CanCreate()).ToList();
            // The factory is called without a template path, and the workbook starts with a single
            // blank sheet so that sheets can be copied after it.
            var newReport = _reportFactory.Create(arguments.ReportType);
            newReport.WorkBook.NewFile(1);
            newReport.WorkBook.ActiveSheet = 1;
            var reports = enabledErrorReportBuilders.Select(builder => builder.Create(arguments)).ToList();

            foreach (var report in reports)
            {
                // Copies sheet 1 of the sub-report to the position after the last sheet. It then
                // activates that sheet so the name and the images below go to the new sheet.
                newReport.WorkBook.InsertAndCopySheets(1, newReport.WorkBook.SheetCount + 1, 1, report.WorkBook);
                newReport.WorkBook.ActiveSheet = newReport.WorkBook.SheetCount;
                newReport.WorkBook.SheetName = report.WorkBook.GetSheetName(1);

                // Image indexes are 1-based. The bytes, type and size properties of each image are
                // copied to the active sheet.
                for (var i = 1; i <= report.WorkBook.ImageCount; i++)
                {
                    var size = report.WorkBook.GetImageProperties(i);
                    var type = FlexCel.Core.TXlsImgType.Unknown;
                    var bytes = report.WorkBook.GetImage(i, ref type);
                    newReport.WorkBook.AddImage(bytes, type, size);
                }
            }

            // Sheet 1 is still the blank starter sheet created above, so deleting it leaves only
            // the copied report sheets.
            newReport.WorkBook.ActiveSheet = 1;
            newReport.WorkBook.DeleteSheet(1);
            return newReport;
        }

        public Dictionary<string, IReport> CreateByLanguages(ReportArguments arguments)
        {
            return new Dictionary<string, IReport>();
        }

        /// <summary>
        /// True when at least one error builder can produce a report, which matches the filter used
        /// in Create.
        /// </summary>
        public bool CanCreate()
        {
            return _errorReportBuilders.Any(x => x.CanCreate());
        }
    }
}
