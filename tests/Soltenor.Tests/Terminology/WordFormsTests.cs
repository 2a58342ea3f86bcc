/*
 * Drives the word-forms service against database files in a fresh folder. One test sets storage
 * and saves a word with two forms, then flushes. It switches to a second file and back, so the
 * forms are read from disk rather than from memory. It then deletes them the same way. A second
 * test asks for a database in a folder that does not exist and expects it in the AppData folder
 * under the same name, with the location flagged as changed. A third imports a CSV and keeps only
 * the row whose language is known.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Soltenor.Terminology.WordForms.Models;
using Soltenor.Terminology.WordForms.Services.Interfaces;
using Xunit;
using Soltenor.Tests.Common;

namespace Soltenor.Tests.Terminology
{
    /// <summary>
    /// Word forms kept in a .vforms database, a SQL Server Compact file (here the SQLite stand-in)
    /// made and opened by the storage factory of 009.
    /// </summary>
    [Collection("Core")]
    public class WordFormsTests
    {
        [Fact]
        public void WordFormsAreAddedReadBackAndDeleted()
        {
            var c = ProgramComposition.Instance;
            var service = c.Get<IWordFormsService>();
            var german = ProgramComposition.Instance.Languages.Target;
            var folder = ProgramComposition.NewFolder("terminology");
            var path = Path.Combine(folder, "forms.vforms");
            var other = Path.Combine(folder, "other.vforms");

            // The folder exists, so the database is made where asked and IsLocationChanged stays
            // false.
            var result = service.SetStorage(path);
            Assert.True(result.IsStorageSet);
            Assert.False(result.IsLocationChanged);
            Assert.Equal((path, false), (service.GetCurrentStorage().StoragePath, service.GetCurrentStorage().IsLocationChanged));

            var word = new WordModel { BaseWord = "Datei", Lcid = german.Id };
            service.Save(new WordForm(word, new List<WordFormModel>
            {
                new WordFormModel(word.Id) { Form = "Dateien", IsCorrect = true },
                new WordFormModel(word.Id) { Form = "Dateis", IsCorrect = false }
            }));
            // Flush comes before switching away, so the saved forms are in the file when it is
            // opened again.
            service.Flush();

            // Another database in between, so the forms are read back from the file.
            Assert.True(service.SetStorage(other).IsStorageSet);
            // The other database starts empty, which shows lookups go to the current storage only.
            Assert.Empty(service.GetForms("Datei", german));
            Assert.True(service.SetStorage(path).IsStorageSet);
            var stored = Assert.Single(service.GetForms("Datei", german));
            Assert.Equal(("Dateien", "Dateis"), (string.Join("|", stored.CorrectForms), string.Join("|", stored.IncorrectForms)));

            service.Delete(stored);
            // The deletion is flushed, and the storage switched away and back, so the empty result
            // below comes from the file.
            service.Flush();
            service.SetStorage(other);
            service.SetStorage(path);
            Assert.Empty(service.GetForms("Datei", german));
            Assert.Empty(service.GetAll());
        }

        [Fact]
        public void DatabaseThatCannotBeMadeWhereAskedIsMadeInAppData()
        {
            var service = ProgramComposition.Instance.Get<IWordFormsService>();
            // A GUID-based name keeps the AppData file from clashing with files left by earlier
            // runs.
            var name = "forms-" + System.Guid.NewGuid().ToString("N") + ".vforms";

            // The "missing" subfolder is never created, so the database cannot be made at that
            // path.
            var result = service.SetStorage(Path.Combine(ProgramComposition.NewFolder("terminology"), "missing", name));

            // The expected fallback path is the AppData folder plus the same file name.
            var reserve = Path.Combine(ProgramComposition.Instance.Get<Soltenor.Presentation.ConfigurationSettings.Interfaces.IConfigSettings>().Paths.AppData, name);
            Assert.Equal((true, true, reserve, true), (result.IsStorageSet, result.IsLocationChanged, result.StoragePath, service.GetCurrentStorage().IsLocationChanged));
            // The service moves to another file first, so the AppData database is no longer
            // current when it is deleted.
            service.SetStorage(Path.Combine(ProgramComposition.NewFolder("terminology"), "other.vforms"));
            File.Delete(reserve);
        }

        [Fact]
        public void ImportSkipsRowsWhoseLanguageIsUnknown()
        {
            // The test expects one form back from the data file, with the other rows skipped.
            var forms = ProgramComposition.Instance.Get<IImportWordFormsService>().Import(ProgramComposition.Data("terminology", "wordforms.csv"));

            var form = Assert.Single(forms);
            Assert.Equal(("Datei", ProgramComposition.Instance.Languages.Target.Id, "Dateien"), (form.Word, form.Lcid, string.Join("|", form.CorrectForms)));
        }
    }
}
