using System.Linq;
using System.Threading.Tasks;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Custom.Reports.Builders;
using Soltenor.Custom.Reports.Data.ExcelCommonErrors;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Reports.Builders.Factories.Interfaces;
using Soltenor.Utilities.System;
using Xunit;
using Soltenor.Presentation.Projects.Services.Interfaces;
using Soltenor.Tests.Common;

namespace Soltenor.Tests.Custom
{
    /// <summary>
    /// The user-defined checks report: the matches a check run found, in the builder's typed table,
    /// filled into its template, saved and read back. The builder's own GetReportData formats the
    /// segments with ExcelHighlighter, whose colours are WPF's (System.Windows.Media), which Mono
    /// lacks; so here the rows go into the same table with the segments' plain texts.
    /// </summary>
    [Collection("Core")]
    public class CustomReportTests
    {
        private static readonly ProgramComposition Custom = ProgramComposition.Instance;

        [Fact]
        public async Task TheReportHoldsTheMatchesFound()
        {
            var german = CustomCheckTests.FileInto("de-DE", ("Start the computer.", "Starten Sie den Rechner."), ("Close the window.", "Schließen Sie das Fenster."));
            var errors = CustomCheckTests.Check(await CustomCheckTests.Import("checks.vchecks"), german);
            var error = Assert.Single(errors);
            var builder = new PlainTextBuilder(Custom) { Errors = errors };
            // The report manager names the file by the report type: "Custom".
            Assert.Equal("Custom", builder.UniqueName);

            var rows = ReportFiles.SaveAndRead(builder, new ReportArguments(ReportType.Custom), Custom.Get<ISystemUtils>());

            Assert.Contains(rows, r => r.Take(6).SequenceEqual(new[] { error.Kind.Message, "Start the computer.", "Starten Sie den Rechner.", error.Tu.FullFileName, error.Tu.Position, "German" }));
            Assert.Contains(rows, r => r.Contains("1 found, 0 ignored"));
        }

        private sealed class PlainTextBuilder : CustomReportBuilder
        {
            public PlainTextBuilder(ProgramComposition c)
                : base(c.Get<IReportFactory>(), c.Get<IBlFileService>(), c.Get<IProjectService>(), c.Get<ISystemUtils>(), c.Get<IAppSettingsService>())
            {
            }

            protected override ReportData GetReportData(ReportArguments arguments, string languageCode = null, string languageName = null)
            {
                var table = new CustomErrorsDataTable();
                foreach (var e in Errors)
                {
                    table.AddCustomErrorsRow(e.Kind.Message, e.Source.Segment.Views.Original.Text, e.Target.Segment.Views.Original.Text, e.Tu.FullFileName,
                        e.Tu.Position, "German", e.Comment, "No", e.IsIgnored, 0, e.Match);
                }
                var data = new ReportData { Tables = { table } };
                data.Variables.Add("ErrorTitle", GetErrorTitle(Errors.Count, 0));
                data.Variables.Add("IgnoredHeader", GetIgnoredHeader(0));
                data.Variables.Add("ErrorGroupName", ErrorGroupName);
                AddTQAVariables(data);
                data.Variables.Add("CommonErrorsLangs", "German - " + Errors.Count);
                return data;
            }
        }
    }
}
