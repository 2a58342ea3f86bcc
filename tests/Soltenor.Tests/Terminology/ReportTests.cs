/*
 * Builds the word-forms Excel report and reads it back through the word-forms import. Save copies
 * the templates, picks the one exported builder creator for the requested report type, then
 * creates the report and saves it into the given folder. The test first stores one word with a
 * correct and an incorrect form in new storage, so that word is already there when Save builds the
 * report. It then expects the import to return exactly that word with those forms.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Soltenor.Core.Domain.Enums;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Reports.Builders.Factories.Interfaces;
using Soltenor.Terminology.WordForms.Models;
using Soltenor.Terminology.WordForms.Services.Interfaces;
using Soltenor.Utilities.System;
using Xunit;
using Soltenor.Tests.Common;

namespace Soltenor.Tests.Terminology
{
    /// <summary>
    /// The word-forms Excel report, made by its builder creator from the program's template, saved,
    /// and read back by the word-forms import. (The terminology report's rows are highlighted by
    /// Presentation's ExcelHighlighter, which holds WPF colours, so it is not made under Mono.)
    /// </summary>
    [Collection("Core")]
    public class ReportTests
    {
        private static string Save(ReportType type, string folder)
        {
            var c = ProgramComposition.Instance;
            // Runs before any builder is made, since the report is created from the template.
            ReportFiles.CopyTemplates(c.Get<ISystemUtils>());

            // Single throws if no creator, or more than one, reports this type, so a missing or
            // duplicate export fails the test here.
            var creator = c.Container.GetExports<IReportBuilderCreator>().Select(e => e.Value).Single(x => x.ReportType == type);
            // The file name is the enum name plus .xls, for example WordForms.xls in the test's
            // folder.
            var path = Path.Combine(folder, type + ".xls");
            using (var report = creator.CreateBuilder(null).Create(new ReportArguments(type, TagMode.Long)))
            {
                // The using block disposes the report right after it is saved.
                report.Save(path, false);
            }
            return path;
        }

        [Fact]
        public void WordFormsReportReadsBackAsWordForms()
        {
            var c = ProgramComposition.Instance;
            var service = c.Get<IWordFormsService>();
            var folder = ProgramComposition.NewFolder("terminology");
            // Storage in a new folder keeps words saved by other tests out of the report, so the
            // import can expect a single word.
            service.SetStorage(Path.Combine(folder, "forms.vforms"));
            var word = new WordModel { BaseWord = "Datei", Lcid = ProgramComposition.Instance.Languages.Target.Id };
            service.Save(new WordForm(word, new List<WordFormModel>
            {
                new WordFormModel(word.Id) { Form = "Dateien", IsCorrect = true },
                new WordFormModel(word.Id) { Form = "Dateis", IsCorrect = false }
            }));

            var forms = c.Get<IImportWordFormsService>().Import(Save(ReportType.WordForms, folder));

            var form = Assert.Single(forms);
            // Forms are joined with | so their order is compared too: "Dateien" correct, "Dateis"
            // incorrect.
            Assert.Equal(("Datei", word.Lcid, "Dateien", "Dateis"), (form.Word, form.Lcid, string.Join("|", form.CorrectForms), string.Join("|", form.IncorrectForms)));
        }
    }
}
