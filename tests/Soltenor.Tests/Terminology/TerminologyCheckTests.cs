/*
 * Runs the terminology check through Check, with a settings callback and source/target pairs, and
 * reads the results back as TerminologyError entries from the error storage. Settings turns on the
 * correct-term, forbidden-term and same-tags checks with whole-word target matching, and installs
 * five English-German terms. Errors turns each error into a tuple of source term, unit index and
 * kind, so each test can compare plain values. One test gets each error kind once and a word form
 * accepted. Another edits a target and expects only that unit's errors to change. A third runs the
 * reverse check with a case-sensitive source.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.AppSettings.Implementations;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Segments;
using Soltenor.Terminology;
using Soltenor.Terminology.WordForms.Models;
using Soltenor.Terminology.WordForms.Services.Interfaces;
using Xunit;
using Soltenor.Tests.Common;

namespace Soltenor.Tests.Terminology
{
    /// <summary>
    /// The terminology check run through TerminologyPart on hand-made English-German units.
    /// </summary>
    [Collection("Core")]
    public class TerminologyCheckTests
    {
        /// <summary>
        /// Null for a translation gives an empty list rather than a list holding null. Both
        /// language ids come from the program's source and target languages.
        /// </summary>
        private static Term Term(string source, string correct, string forbidden = null)
        {
            var languages = ProgramComposition.Instance.Languages;
            return new Term
            {
                SourceTerm = source,
                CorrectTranslations = correct == null ? new List<string>() : new List<string> { correct },
                ForbiddenTranslations = forbidden == null ? new List<string>() : new List<string> { forbidden },
                SourceLanguageId = languages.Source.Id,
                TargetLanguageId = languages.Target.Id,
                ReferenceGlossary = "glossary.csv"
            };
        }

        /// <summary>
        /// Passed to Check as the settings callback, and reused by the reverse test before it adds
        /// its own options.
        /// </summary>
        private static void Settings(SettingsContainer s)
        {
            s.Terminology.CorrectTermsCheck.Value = true;
            s.Terminology.ForbiddenTermsCheck.Value = true;
            s.Terminology.TermShouldBeInSameTags.Value = true;
            s.Terminology.TargetSettings.WholeWords.Value = true;
            // "folder" has no correct translation, only the forbidden "Folder", so it can only
            // raise the forbidden-term error.
            s.Terminology.Terms.Value = new List<Term>
            {
                Term("server", "Server"), Term("folder", null, "Folder"), Term("Save", "Speichern"), Term("document", "Dokument"),
                Term("Settings", "Einstellungen")
            };
        }

        /// <summary>
        /// The unit index comes from IndexOf, so an error whose unit is not in the list shows as
        /// "-1". It is kept as a string to sort and compare as text.
        /// </summary>
        private static List<(string Term, string Unit, CheckErrorKind Kind)> Errors(List<Soltenor.Core.Segments.ITranslationUnit> units)
        {
            return ProgramComposition.Instance.Get<IErrorStorage>().Get<TerminologyError>()
                .Select(e => (e.SourceTerm, units.IndexOf(e.Tu).ToString(), e.Kind)).ToList();
        }

        [Fact]
        public void CheckReportsMissingForbiddenAndUntaggedTermsAndAcceptsRegisteredWordForm()
        {
            var c = ProgramComposition.Instance;
            var german = ProgramComposition.Instance.Languages.Target;
            var word = new WordModel { BaseWord = "Dokument", Lcid = german.Id };
            // Registers "Dokumente" as a correct German form of "Dokument", so the "documents"
            // unit below raises no error.
            c.Get<IWordFormsService>().Save(new WordForm(word, new List<WordFormModel> { new WordFormModel(word.Id) { Form = "Dokumente", IsCorrect = true } }));

            // Traced: unit 0 has "Rechner" and not "Server"; unit 1 has the forbidden "Folder";
            // unit 2 has "Save" in tags but "Speichern" untagged; unit 3 passes through the word
            // form.
            var units = c.Check(typeof(TerminologyPart), Settings,
                ("Restart the server.", "Starten Sie den Rechner neu."),
                ("Open the <b>folder</b>.", "Öffnen Sie den Folder."),
                ("Click <b>Save</b> now.", "Klicken Sie jetzt auf Speichern."),
                ("Print the documents.", "Drucken Sie die Dokumente.")).TranslationUnits;

            // The errors are sorted by the unit index string. This matches numeric order only
            // while there are fewer than ten units.
            Assert.Equal(new[]
            {
                ("server", "0", ErrorKind.Terminology.CorrectTranslationNotFound.Id),
                ("folder", "1", ErrorKind.Terminology.ForbiddenTranslationFound.Id),
                ("Save", "2", ErrorKind.Terminology.TermShouldBeInSameTags.Id),
            }, Errors(units).Select(e => (e.Term, e.Unit, e.Kind.Id)).OrderBy(e => e.Item2).ToArray());
        }

        [Fact]
        public void EditingTheTargetRechecksTheUnit()
        {
            var c = ProgramComposition.Instance;
            var units = c.Check(typeof(TerminologyPart), Settings, ("Open the folder.", "Öffnen Sie den Folder."), ("Close the folder.", "Schließen Sie den Folder.")).TranslationUnits;

            // Replacing "Folder" with "Ordner" removes unit 0's error and leaves unit 1's, so
            // Update rechecks just the edited unit.
            units[0].Target.Update(TagElementFactory.CreateElements("Öffnen Sie den Ordner.").ToList());
            Assert.Equal(new[] { "1" }, Errors(units).Select(e => e.Unit).ToArray());

            // Bringing "Folder" back raises unit 0's error again, so both units are reported.
            units[0].Target.Update(TagElementFactory.CreateElements("Öffnen Sie den Folder nicht.").ToList());
            Assert.Equal(new[] { "0", "1" }, Errors(units).Select(e => e.Unit).OrderBy(u => u).ToArray());
        }

        [Fact]
        public void ReverseCheckWithCaseSensitiveSourceFindsTheSourceTerm()
        {
            var c = ProgramComposition.Instance;
            var units = c.Check(typeof(TerminologyPart), s =>
            {
                Settings(s);
                s.Terminology.EnableReverseTerminologyCheck.Value = true;
                // With case-sensitive source matching, "Settings" in the text still matches the
                // capitalised term, and "Einstellungen" is present, so no error is expected.
                s.Terminology.SourceSettings.IsCaseSensitive.Value = true;
            }, ("Open the Settings.", "Öffnen Sie die Einstellungen.")).TranslationUnits;

            Assert.Empty(Errors(units));
        }
    }
}
