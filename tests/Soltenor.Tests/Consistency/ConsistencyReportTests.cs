/*
 * Runs the consistency check over four units with both kinds switched on, builds the inconsistency
 * report through a builder subclass that fills the builder's typed tables with plain segment
 * texts, saves it as an .xls file and reads the first sheet back. It then looks in the rows for
 * each kind's name, for each grouped unit's source, target and path and for the count line.
 * Services, settings and the errors read back all come from the shared composition.
 */
using System.Linq;
using Soltenor.Consistency.Reports.Builders;
using Soltenor.Consistency.Reports.Data.ConsistencyExcelErrors;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Reports.Builders.Factories.Interfaces;
using Soltenor.Utilities.System;
using Xunit;
using Soltenor.Consistency;
using Soltenor.Presentation.Projects.Services.Interfaces;
using Soltenor.Tests.Common;

namespace Soltenor.Tests.Consistency
{
    /// <summary>
    /// The inconsistency report: the groups a check run found, in the builder's typed tables, filled
    /// into its template, saved and read back. The builder's own GetReportData formats the segments
    /// with ExcelHighlighter, whose colours are WPF's (System.Windows.Media), which Mono lacks; so
    /// here the rows go into the same tables with the segments' plain texts.
    /// </summary>
    [Collection("Core")]
    public class ConsistencyReportTests
    {
        private static readonly ProgramComposition Consistency = ProgramComposition.Instance;

        [Fact]
        public void TheReportHoldsTheInconsistenciesFound()
        {
            // "Open the file" has two targets (a target inconsistency) and "Schließen" has two
            // sources (a source inconsistency), so two errors are expected below.
            Consistency.Check(typeof(ConsistencyPart), s => { s.Inconsistency.TargetInconsistency.Value = true; s.Inconsistency.SourceInconsistency.Value = true; },
                ("Open the file", "Datei öffnen"), ("Open the file", "Öffnen Sie die Datei"), ("Close it", "Schließen"), ("Close this", "Schließen"));
            var errors = Consistency.Errors<ConsistencyError>();
            Assert.Equal(2, errors.Count);

            // The builder reads Errors in its GetReportData override, and ISystemUtils gives the
            // entry location that the templates are copied beside.
            var rows = ReportFiles.SaveAndRead(new PlainTextBuilder(Consistency) { Errors = errors }, new ReportArguments(ReportType.Consistency), Consistency.Get<ISystemUtils>());

            Assert.Contains(rows, r => r.Length > 1 && r[1] == "Target inconsistency");
            Assert.Contains(rows, r => r.Length > 1 && r[1] == "Source inconsistency");
            foreach (var unit in errors.SelectMany(e => e.InconsistencyUnits))
            {
                // Columns 1 to 3 are compared and column 0 is skipped; the third column uses the
                // same path-and-position format that GetReportData writes.
                Assert.Contains(rows, r => r.Skip(1).Take(3).SequenceEqual(new[] { unit.SourceText, unit.TargetText, unit.FullPath + " (" + unit.Tu.Position + ")" }));
            }
            // One cell must hold the count line for the two errors, none of them ignored.
            Assert.Contains(rows, r => r.Contains("2 found, 0 ignored"));
        }

        /// <summary>
        /// Only GetReportData is replaced; the base constructor gets its services from the
        /// composition, so the report's template, saving and variables stay the builder's own.
        /// </summary>
        private sealed class PlainTextBuilder : InconsistencyReportBuilder
        {
            public PlainTextBuilder(ProgramComposition c)
                : base(c.Get<IReportFactory>(), c.Get<IBlFileService>(), c.Get<IProjectService>(), c.Get<ISystemUtils>(), c.Get<IAppSettingsService>())
            {
            }

            protected override ReportData GetReportData(ReportArguments arguments, string languageCode = null, string languageName = null)
            {
                var errors = new ConsistencyErrorsDataTable();
                var items = new ConsistencyItemsDataTable();
                foreach (var error in Errors)
                {
                    // The first flag is true for a source inconsistency, which is how a kind
                    // reaches the table; the returned row links each item below to its error.
                    var row = errors.AddConsistencyErrorsRow(error.Kind.Id == ErrorKind.Consistency.SourceInconsistency.Id, error.IsIgnored, error.Comment, 0);
                    foreach (var unit in error.InconsistencyUnits)
                    {
                        items.AddConsistencyItemsRow(unit.SourceText, unit.TargetText, unit.FullPath + " (" + unit.Tu.Position + ")", row, "No", unit.Match);
                    }
                }
                // The variables fill the template's fields; the ignored headers are left empty,
                // and the language line names German with the error count, for example "German -
                // 2".
                var data = new ReportData { Tables = { errors, items } };
                data.Variables.Add("ErrorTitle", GetErrorTitle(Errors.Count, 0));
                data.Variables.Add("IgnoredSourceHeader", "");
                data.Variables.Add("IgnoredTargetHeader", "");
                data.Variables.Add("ErrorGroupName", ErrorGroupName);
                AddTQAVariables(data);
                data.Variables.Add("CommonErrorsLangs", "German - " + Errors.Count);
                return data;
            }
        }
    }
}
