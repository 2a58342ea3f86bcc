using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Projects;
using Soltenor.Presentation.Projects.Services.Interfaces;
using Soltenor.Presentation.Reports.Builders.Factories.Interfaces;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Implementations;
using Soltenor.Presentation.Reports.Data.ExcelSearchResults;
using Soltenor.Presentation.Reports.Data.PendingChanges;
using Soltenor.Utilities.System;
using Xunit;

namespace Soltenor.Tests.Presentation
{
    /// <summary>
    /// The search-results and pending-changes reports: their tables and variables filled into their
    /// templates by the report builder base, saved by the report, read back with NPOI. The builders'
    /// own GetReportData formats the segments with ExcelHighlighter, whose colours are WPF's
    /// (System.Windows.Media), which Mono lacks; so here the rows go into the same typed tables directly.
    /// </summary>
    [Collection("Core")]
    public class ReportTests
    {
        [Fact]
        public void ASearchResultsReportIsSavedWithItsRows()
        {
            using (var c = new PresentationComposition())
            {
                var table = new SearchResultsDataTable();
                table.AddSearchResultsRow("a.xlf", "German", "1", "Open the <font color = '#ff0000'>file</font>", "Datei öffnen");
                table.AddSearchResultsRow("b.xlf", "French", "7", "Close", "Fermer");
                var data = new ReportData
                {
                    Tables = { table },
                    Variables =
                    {
                        ["SearchMode"] = "Source and target", ["SearchSourceQuery"] = "file", ["SearchSourceFlags"] = "",
                        ["SearchTargetQuery"] = "", ["SearchTargetFlags"] = "", ["CommonErrorsLangs"] = "German - 1, French - 1"
                    }
                };
                var arguments = new ReportArguments(ReportType.Search);

                var sheet = Save(c, new TableReport(c, "SearchTemplate.xls", data), arguments);

                var rows = Rows(sheet);
                Assert.Contains(rows, r => r.SequenceEqual(new[] { "a.xlf", "German", "1", "Open the file", "Datei öffnen" }));
                Assert.Contains(rows, r => r.SequenceEqual(new[] { "b.xlf", "French", "7", "Close", "Fermer" }));
                Assert.Contains(rows, r => r.Contains("file") && r.Contains("Source"));
            }
        }

        [Fact]
        public void APendingChangesReportIsSavedWithItsRows()
        {
            using (var c = new PresentationComposition())
            {
                var table = new PendingChangesItemsDataTable();
                table.AddPendingChangesItemsRow("Close", "Schließen!", "/p/a.xlf", "3", new DateTime(2024, 5, 1), "Schließen", "German");
                var data = new ReportData { Tables = { table }, Variables = { ["PendingChangesTitle"] = "1 found", ["CommonErrorsLangs"] = "German - 1" } };

                var sheet = Save(c, new TableReport(c, "PendingChangesTemplate.xls", data), new ReportArguments(ReportType.PendingChanges));

                var rows = Rows(sheet);
                var row = Assert.Single(rows, r => r.Contains("/p/a.xlf"));
                Assert.Equal(new[] { "/p/a.xlf", "3", "German", "Close", "Schließen!", "Schließen" }, row.Take(6));
                Assert.Contains(rows, r => r.Contains("1 found"));
            }
        }

        private static ISheet Save(PresentationComposition c, BaseReportBuilder builder, ReportArguments arguments)
        {
            // The builder looks for its templates in "Reports\Templates" beside the entry assembly,
            // a name Windows reads as two folders and Linux as one.
            var entry = Path.GetDirectoryName(c.Get<ISystemUtils>().Assembly.EntryLocation);
            var templates = Path.Combine(entry, "Reports\\Templates");
            Directory.CreateDirectory(templates);
            foreach (var template in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Reports", "Templates")))
                File.Copy(template, Path.Combine(templates, Path.GetFileName(template)), true);
            var path = c.PathOf("report.xls");
            using (var report = builder.Create(arguments))
                report.Save(path, false);
            using (var stream = File.OpenRead(path))
                return new HSSFWorkbook(stream).GetSheetAt(0);
        }

        private static string[][] Rows(ISheet sheet)
        {
            var formatter = new DataFormatter();
            return Enumerable.Range(sheet.FirstRowNum, sheet.LastRowNum - sheet.FirstRowNum + 1)
                .Select(sheet.GetRow).Where(r => r != null)
                .Select(r => r.Cells.Select(x => formatter.FormatCellValue(x)).ToArray()).ToArray();
        }

        private sealed class TableReport : BaseReportBuilder
        {
            private readonly string _template;
            private readonly ReportData _data;

            public TableReport(PresentationComposition c, string template, ReportData data)
                : base(c.Get<IReportFactory>(), c.Get<IBlFileService>(), new NoProject(), c.Get<ISystemUtils>())
            {
                _template = template;
                _data = data;
            }

            public override string UniqueName => _template;
            protected override string TemplateName => _template;
            protected override ReportData GetReportData(ReportArguments arguments, string languageCode = null, string languageName = null) => _data;
            public override bool CanCreate() => true;
        }

        // The project service reads the profile on creation, which stops at the licence guard
        // here; the report only reads the project's name, which is the unsaved project's.
        private sealed class NoProject : IProjectService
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
