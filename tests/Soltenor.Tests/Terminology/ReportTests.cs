using System.Collections.Generic;
using System.IO;
using System.Linq;
using Soltenor.Core.Domain.Enums;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Reports.Builders.Factories.Interfaces;
using Soltenor.Terminology.WordForms.Models;
using Soltenor.Terminology.WordForms.Services.Interfaces;
using Soltenor.Tests.Core;
using Soltenor.Utilities.System;
using Xunit;

namespace Soltenor.Tests.Terminology
{
    /// <summary>
    /// The word-forms Excel report, made by its builder creator from the program's template, saved,
    /// and read back by the word-forms import. (The terminology report's rows are highlighted by
    /// Presentation's ExcelHighlighter, which holds WPF colours, so it is not made under Mono.)
    /// </summary>
    [Collection("Core")]
    public class ReportTests : TerminologyTest
    {
        private static string Save(ReportType type, string folder)
        {
            var c = TerminologyComposition.Instance;
            // The builders read the templates from "Reports\Templates" beside the entry assembly,
            // a folder of that name here, where the path separator is '/'.
            var templates = Path.Combine(Path.GetDirectoryName(c.Get<ISystemUtils>().Assembly.EntryLocation), "Reports\\Templates");
            Directory.CreateDirectory(templates);
            foreach (var file in Directory.GetFiles(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Reports", "Templates")))
            {
                File.Copy(file, Path.Combine(templates, Path.GetFileName(file)), true);
            }

            var creator = c.Container.GetExports<IReportBuilderCreator>().Select(e => e.Value).Single(x => x.ReportType == type);
            var path = Path.Combine(folder, type + ".xls");
            using (var report = creator.CreateBuilder(null).Create(new ReportArguments(type, TagMode.Long)))
            {
                report.Save(path, false);
            }
            return path;
        }

        [Fact]
        public void WordFormsReportReadsBackAsWordForms()
        {
            var c = TerminologyComposition.Instance;
            var service = c.Get<IWordFormsService>();
            var folder = TerminologyComposition.NewFolder();
            service.SetStorage(Path.Combine(folder, "forms.vforms"));
            var word = new WordModel { BaseWord = "Datei", Lcid = CoreComposition.Instance.Languages.Target.Id };
            service.Save(new WordForm(word, new List<WordFormModel>
            {
                new WordFormModel(word.Id) { Form = "Dateien", IsCorrect = true },
                new WordFormModel(word.Id) { Form = "Dateis", IsCorrect = false }
            }));

            var forms = c.Get<IImportWordFormsService>().Import(Save(ReportType.WordForms, folder));

            var form = Assert.Single(forms);
            Assert.Equal(("Datei", word.Lcid, "Dateien", "Dateis"), (form.Word, form.Lcid, string.Join("|", form.CorrectForms), string.Join("|", form.IncorrectForms)));
        }
    }
}
