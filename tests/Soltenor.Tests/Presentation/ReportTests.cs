/*
 * Builds the search-results and pending-changes reports from typed tables filled by hand and from
 * set template variables, then checks the rows read back from the saved workbook. Each test fills
 * a ReportData, wraps it with a template name in TableReport, and passes that to
 * ReportFiles.SaveAndRead with the report arguments and the system utilities. The rows that come
 * back are lists of cell text and are compared cell by cell. TableReport takes its services from
 * the scoped composition, so each test keeps its ScopedComposition open until its assertions are
 * done.
 */
using System;
using System.Linq;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Projects.Services.Interfaces;
using Soltenor.Presentation.Reports.Builders.Factories.Interfaces;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Implementations;
using Soltenor.Presentation.Reports.Data.ExcelSearchResults;
using Soltenor.Presentation.Reports.Data.PendingChanges;
using Soltenor.Utilities.System;
using Xunit;
using Soltenor.Tests.Common;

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
            using (var c = new ScopedComposition("presentation"))
            {
                var table = new SearchResultsDataTable();
                // The font tags in this source are expected to be gone from the saved cell, which
                // the assertion reads as "Open the file".
                table.AddSearchResultsRow("a.xlf", "German", "1", "Open the <font color = '#ff0000'>file</font>", "Datei öffnen");
                table.AddSearchResultsRow("b.xlf", "French", "7", "Close", "Fermer");
                // These are the variables the search template is filled with; the queries and
                // flags left unset are given as empty strings.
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

                // The returned rows hold every row of the saved sheet, headers and variables as
                // well as the table rows, so each assertion looks for its row among all of them.
                var rows = ReportFiles.SaveAndRead(new TableReport(c, "SearchTemplate.xls", data), arguments, c.Get<ISystemUtils>());

                Assert.Contains(rows, r => r.SequenceEqual(new[] { "a.xlf", "German", "1", "Open the file", "Datei öffnen" }));
                Assert.Contains(rows, r => r.SequenceEqual(new[] { "b.xlf", "French", "7", "Close", "Fermer" }));
                // Contains here compares whole cells, not substrings: one row must hold a cell
                // equal to "file" (the source query) and a cell equal to "Source".
                Assert.Contains(rows, r => r.Contains("file") && r.Contains("Source"));
            }
        }

        [Fact]
        public void APendingChangesReportIsSavedWithItsRows()
        {
            using (var c = new ScopedComposition("presentation"))
            {
                var table = new PendingChangesItemsDataTable();
                // The arguments follow the typed table's column order, but the assertion below
                // expects the saved row in the template's order: the path, the number, the
                // language, then the three texts.
                table.AddPendingChangesItemsRow("Close", "Schließen!", "/p/a.xlf", "3", new DateTime(2024, 5, 1), "Schließen", "German");
                var data = new ReportData { Tables = { table }, Variables = { ["PendingChangesTitle"] = "1 found", ["CommonErrorsLangs"] = "German - 1" } };

                var rows = ReportFiles.SaveAndRead(new TableReport(c, "PendingChangesTemplate.xls", data), new ReportArguments(ReportType.PendingChanges), c.Get<ISystemUtils>());

                // Exactly one row may carry the path, and only its first six cells are compared.
                var row = Assert.Single(rows, r => r.Contains("/p/a.xlf"));
                Assert.Equal(new[] { "/p/a.xlf", "3", "German", "Close", "Schließen!", "Schließen" }, row.Take(6));
                Assert.Contains(rows, r => r.Contains("1 found"));
            }
        }

        /// <summary>
        /// Report builder whose data is fixed when it is built: GetReportData ignores its arguments
        /// and language and returns the same ReportData, both names are the template file name, and
        /// CanCreate always allows creation.
        /// </summary>
        private sealed class TableReport : BaseReportBuilder
        {
            private readonly string _template;
            private readonly ReportData _data;

            public TableReport(ScopedComposition c, string template, ReportData data)
                : base(c.Get<IReportFactory>(), c.Get<IBlFileService>(), c.Get<IProjectService>(), c.Get<ISystemUtils>())
            {
                _template = template;
                _data = data;
            }

            public override string UniqueName => _template;
            protected override string TemplateName => _template;
            protected override ReportData GetReportData(ReportArguments arguments, string languageCode = null, string languageName = null) => _data;
            public override bool CanCreate() => true;
        }
    }
}
