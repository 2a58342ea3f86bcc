using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.Threading.Tasks;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Projects;
using Soltenor.Presentation.Projects.Services.Interfaces;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Interfaces;
using Soltenor.Utilities.System;

namespace Soltenor.Tests.Consistency
{
    /// <summary>
    /// Saves a report a builder creates and reads its first sheet back with NPOI, one string array
    /// per row.
    /// </summary>
    internal static class ReportFiles
    {
        public static string[][] SaveAndRead(IReportBuilder builder, ReportArguments arguments, ISystemUtils systemUtils)
        {
            // The builder looks for its templates in "Reports\Templates" beside the entry assembly,
            // a name Windows reads as two folders and Linux as one.
            var templates = Path.Combine(Path.GetDirectoryName(systemUtils.Assembly.EntryLocation), "Reports\\Templates");
            Directory.CreateDirectory(templates);
            foreach (var template in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Reports", "Templates")))
                File.Copy(template, Path.Combine(templates, Path.GetFileName(template)), true);

            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xls");
            using (var report = builder.Create(arguments))
                report.Save(path, false);
            ISheet sheet;
            using (var stream = File.OpenRead(path))
                sheet = new HSSFWorkbook(stream).GetSheetAt(0);
            var formatter = new DataFormatter();
            return Enumerable.Range(sheet.FirstRowNum, sheet.LastRowNum - sheet.FirstRowNum + 1)
                .Select(sheet.GetRow).Where(r => r != null)
                .Select(r => r.Cells.Select(c => formatter.FormatCellValue(c)).ToArray()).ToArray();
        }

        // The project service reads the profile on creation, which stops at the licence guard
        // here; the report only reads the project's name, which is the unsaved project's.
        public sealed class NoProject : IProjectService
        {
            public Project CurrentProject => Project.Empty;
            public bool IsProjectLoaded => false;
            public bool HasUnsavedWork => false;
            public Task LoadAsync(string projectPath, bool setChanged = false) => throw new NotSupportedException();
            public void Unload(bool loadDefaultProfile = true) => throw new NotSupportedException();
            public Task SaveAsync() => throw new NotSupportedException();
            public Task SaveAsync(string projectPath) => throw new NotSupportedException();
            public IEnumerable<Project> GetRecentProjects() => throw new NotSupportedException();
            public void RemoveInvalidProjectFromRecentList(string projectPath) => throw new NotSupportedException();
        }
    }
}
