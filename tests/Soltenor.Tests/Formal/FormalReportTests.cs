using System;
using System.IO;
using System.Linq;
using FlexCel.Report;
using Soltenor.Core.Checking.Errors;
using Soltenor.Formal.Reports.Data.ExcelCommonErrors;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Reports.Builders.Factories.Interfaces;
using Xunit;
using Soltenor.Tests.Common;

namespace Soltenor.Tests.Formal
{
    [Collection("Core")]
    public class FormalReportTests
    {
        private static readonly ProgramComposition Formal = ProgramComposition.Instance;

        /// <summary>
        /// The errors of a check run in the formal report's typed table, filled into its template as
        /// BaseReportBuilder.Create fills it, saved and read back. The rows carry the plain texts:
        /// FormalReportBuilder passes each text through ExcelHighlighter, whose colours are WPF's
        /// (System.Windows.Media), which Mono lacks.
        /// </summary>
        [Fact]
        public void TheReportHoldsTheErrorsFound()
        {
            var (file, errors) = FormalCheckTests.Check(s => s.Formal.Miscellaneous.RepeatedWords.Value = true, ("Close the door.", "Schließen Sie die die Tür."));
            var error = Assert.Single(errors);
            var table = new CommonErrorsDataTable();
            table.AddCommonErrorsRow(error.Kind.Message, error.Tu.Source.Views.Original.Text, error.Tu.Target.Views.Original.Text, error.Tu.FullFileName,
                error.Tu.Position, error.Tu.Languages.Target.EnglishName, error.Comment, "No", error.IsIgnored, 0, error.Match);

            var path = Path.Combine(Path.GetTempPath(), "formal-" + Guid.NewGuid().ToString("N") + ".xls");
            using (var fr = new FlexCelReport(true))
            {
                fr.AddTable(table.TableName, table);
                foreach (var name in new[] { "GenDate", "ProjectNumber", "ProjectName", "SoltenorVersion", "ProfileName", "ErrorTitle", "IgnoredHeader", "ErrorGroupName", "TQA", "TQAResult", "CommonErrorsLangs" })
                {
                    fr.SetValue(name, name);
                }

                var template = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Reports", "Templates", "FormalTemplate.xls");
                // The report factory as the presentation part exports it.
                using (var report = Formal.Get<IReportFactory>().Create(ReportType.Common, template))
                {
                    fr.Run(report.WorkBook);
                    report.Save(path, false);
                }
            }

            var row = Assert.Single(ReportFiles.Rows(path), r => r.Contains(file.FullName));
            File.Delete(path);
            Assert.Equal(new[] { error.Kind.Message, "Close the door.", "Schließen Sie die die Tür.", file.FullName, error.Tu.Position, "German" }, row.Take(6));
        }
    }
}
