using System;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Interfaces;
using Soltenor.Utilities.System;

namespace Soltenor.Tests.Common
{
    /// <summary>
    /// Saves a report a builder creates and reads its first sheet back with NPOI, one string array
    /// per row.
    /// </summary>
    public static class ReportFiles
    {
        public static string[][] SaveAndRead(IReportBuilder builder, ReportArguments arguments, ISystemUtils systemUtils)
        {
            CopyTemplates(systemUtils);
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xls");
            using (var report = builder.Create(arguments))
                report.Save(path, false);
            var rows = Rows(path);
            File.Delete(path);
            return rows;
        }

        /// <summary>
        /// The builders look for their templates in "Reports\Templates" beside the entry assembly,
        /// a name Windows reads as two folders and Linux as one: the templates are copied there.
        /// </summary>
        public static void CopyTemplates(ISystemUtils systemUtils)
        {
            var templates = Path.Combine(Path.GetDirectoryName(systemUtils.Assembly.EntryLocation), "Reports\\Templates");
            Directory.CreateDirectory(templates);
            foreach (var template in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Reports", "Templates")))
                File.Copy(template, Path.Combine(templates, Path.GetFileName(template)), true);
        }

        public static string[][] Rows(string path)
        {
            ISheet sheet;
            using (var stream = File.OpenRead(path))
                sheet = new HSSFWorkbook(stream).GetSheetAt(0);
            var formatter = new DataFormatter();
            return Enumerable.Range(sheet.FirstRowNum, sheet.LastRowNum - sheet.FirstRowNum + 1)
                .Select(sheet.GetRow).Where(r => r != null)
                .Select(r => r.Cells.Select(c => formatter.FormatCellValue(c)).ToArray()).ToArray();
        }
    }
}
