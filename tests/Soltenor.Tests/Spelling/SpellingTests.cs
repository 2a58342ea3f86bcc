/*
 * Runs SpellingPart through the shared ProgramComposition against a small German dictionary and
 * checks what it reports. The tests cover a misspelt word and its suggestions under both engine
 * choices, a word added to the user dictionary, suggestions asked for by language, the ignore
 * filters switched on and off, and the spelling and grammar Excel templates filled, saved and read
 * back. Check wraps each run: spell checking and suggestions are switched on before the test's own
 * settings are applied, and the SpellingError list is then read from the composition.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using FlexCel.Report;
using System.Linq;
using NPOI.HSSF.UserModel;
using Soltenor.Core.AppSettings.Implementations;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Domain.Enums;
using Soltenor.Core.Messaging;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Reports.Builders.Factories.Interfaces;
using Soltenor.Spelling;
using Soltenor.Spelling.Checks.Helpers.Interfaces;
using Soltenor.Spelling.Domain;
using Soltenor.Spelling.Infrastructure.Services.Interfaces;
using Soltenor.Utilities.Languages;
using Soltenor.Spelling.Reports.Data.SpellingExcelErrors;
using Soltenor.Grammar.Reports.Data;
using Xunit;
using Soltenor.Tests.Common;

namespace Soltenor.Tests.Spelling
{
    /// <summary>
    /// Spelling through SpellingPart with a small hand-made German Hunspell dictionary (das, Haus,
    /// ist, groß, klein, Garten, im) in the program's dictionaries folder, the user dictionary and
    /// the Excel report.
    /// </summary>
    [Collection("Core")]
    public class SpellingTests
    {
        private static readonly ProgramComposition Spelling = ProgramComposition.Instance;

        /// <summary>
        /// Turns on both the check and suggestion making, as every test here expects suggestions to
        /// be available.
        /// </summary>
        private static void On(SettingsContainer s)
        {
            s.Spelling.SpellCheck.Value = true;
            s.Spelling.GenerateSuggestions.Value = true;
        }

        private static List<SpellingError> Check(Action<SettingsContainer> configure, params (string Source, string Target)[] texts)
        {
            // On runs before configure, so a test's own setting can override either flag.
            Spelling.Check(typeof(SpellingPart), s => { On(s); configure(s); }, texts);
            return Spelling.Errors<SpellingError>();
        }

        // Word is not installed here, so Hunspell checks even when Word is the chosen engine.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void MisspeltTargetWordIsReportedWithSuggestions(bool wordChosen)
        {
            // Only the first pair holds a misspelling; the second pair's target has only
            // dictionary words, so exactly one error is expected.
            var errors = Check(s => s.Spelling.WordEngine.Value = wordChosen, ("The house is big.", "Das Huas ist groß."), ("The house is small.", "Das Haus ist klein."));

            var error = Assert.Single(errors);
            Assert.Equal("Huas", error.WrongWordInternal);
            Assert.Equal("Das Huas ist groß.", error.Tu.Target.Views.OmitTags.Text);
            Assert.Equal("Huas", ProgramComposition.Text(Assert.Single(error.Target.Highlights)));
            Assert.Contains("Haus", error.GetSuggestions());
        }

        [Fact]
        public void WordAddedToUserDictionaryIsNoLongerReported()
        {
            // The checked file is kept, as its target language picks the user dictionary below.
            var file = Spelling.Check(typeof(SpellingPart), On, ("The garden is small.", "Das Gartn ist klein."));
            Assert.Equal("Gartn", Assert.Single(Spelling.Errors<SpellingError>()).WrongWordInternal);

            // What the report tab's "add to dictionary" does.
            var target = file.Languages.Target;
            // Adds the word to the target language's user dictionary, then publishes the change
            // with the lowercased word and IsNew set.
            Spelling.Get<IDictionaryHelperFactory>().GetUserDictionaryHelper(target).AddWord("Gartn");
            Spelling.Get<IEventBus>().Publish(new UserDictionaryChangedMessage("gartn", target) { IsNew = true });

            // The existing results must drop the word once the message is handled, and a new check
            // of the same text must not report it either.
            Assert.DoesNotContain("Gartn", Spelling.Errors<SpellingError>().Select(e => e.WrongWordInternal));
            Spelling.Check(typeof(SpellingPart), On, ("The garden is small.", "Das Gartn ist klein."));
            Assert.DoesNotContain("Gartn", Spelling.Errors<SpellingError>().Select(e => e.WrongWordInternal));
        }

        [Fact]
        public void SuggestionsAreKeptPerLanguage()
        {
            var languages = Spelling.Get<ILanguageService>();
            var suggestions = Spelling.Get<ISpellingSuggestionService>();
            // The same misspelling asked for in German and in Dutch returns each call's own list,
            // not the list of the first language asked.
            Assert.Equal(new[] { "Haus" }, suggestions.Get("Huas", languages.Get("de-DE"), () => new List<string> { "Haus" }).Suggestions);
            Assert.Equal(new[] { "Huis" }, suggestions.Get("Huas", languages.Get("nl-NL"), () => new List<string> { "Huis" }).Suggestions);
        }

        // Each filter keeps its word out when switched on; switched off, the word is reported.
        private static readonly Dictionary<string, (Action<SettingsContainer, bool> Set, string Source, string Target, string Word)> Filters =
            new Dictionary<string, (Action<SettingsContainer, bool>, string, string, string)>
            {
                // Each entry holds the setting's setter, a source and target pair, and the one
                // target word the filter decides on. Every other target word is in the dictionary,
                // and for the source filter the word also appears in the source.
                ["uppercase"] = ((s, on) => s.Spelling.IgnoreUppercase.Value = on, "The house is big.", "Das HAUZ ist groß.", "HAUZ"),
                ["digits"] = ((s, on) => s.Spelling.IgnoreWithNumbers.Value = on, "The house is big.", "Das Haus2 ist groß.", "Haus2"),
                ["one letter"] = ((s, on) => s.Spelling.IgnoreWordsWithOneLetter.Value = on, "The house q is big.", "Das Haus q ist groß.", "q"),
                ["found in source"] = ((s, on) => s.Spelling.IgnoreIfFoundInSource.Value = on, "The Kroxel house is big.", "Das Kroxel Haus ist groß.", "Kroxel"),
            };

        /// <summary>
        /// Each filter appears twice, on and off, which gives eight cases from four filters.
        /// </summary>
        public static IEnumerable<object[]> FilterCases => Filters.Keys.SelectMany(k => new[] { new object[] { k, true }, new object[] { k, false } });

        [Theory]
        [MemberData(nameof(FilterCases))]
        public void FilterKeepsItsWordOut(string filter, bool on)
        {
            var f = Filters[filter];
            var words = Check(s => f.Set(s, on), (f.Source, f.Target)).Select(e => e.WrongWordInternal).ToList();
            // On, no error at all; off, exactly that one word and nothing else.
            Assert.Equal(on ? new string[0] : new[] { f.Word }, words);
        }

        /// <summary>
        /// The report builders' rows and variables filled into their templates and saved, as
        /// BaseReportBuilder.Create does; the builders' own row making is left out, as the
        /// highlighter it uses holds a WPF colour (not here).
        /// </summary>
        [Theory]
        [InlineData("SpellingTemplate.xls")]
        [InlineData("GrammarTemplate.xls")]
        public void ReportIsSavedAndReadBack(string template)
        {
            // The template name alone decides between the spelling and the grammar table and
            // report type.
            var spelling = template.StartsWith("Spelling");
            DataTable table = spelling ? new SpellingErrorsDataTable() : new GrammarErrorsDataTable();
            if (spelling)
            {
                ((SpellingErrorsDataTable)table).AddSpellingErrorsRow("Huas", "The house is big.", "Das Huas ist groß.", "/spelling/a.txt", "1", "German (Germany)", "", "No", false, 1, "");
            }
            else
            {
                // The grammar row is added through Rows.Add, so its values must follow the table's
                // column order.
                table.Rows.Add("ist", "Agreement", "sind", "The cats are here.", "Die Katzen ist hier.", "/grammar/a.txt", "1", "German (Germany)", "", "No", false, 1, "");
            }

            // Every variable is set, "1 found" for ErrorTitle and empty text for the rest.
            var variables = new[] { "GenDate", "ProjectNumber", "ProjectName", "SoltenorVersion", "ProfileName", "ErrorTitle", "IgnoredHeader", "ErrorGroupName", "TQA", "TQAResult", "CommonErrorsLangs" };
            var path = Path.Combine(Path.GetTempPath(), "report-" + Guid.NewGuid() + ".xls");
            using (var report = Spelling.Get<IReportFactory>().Create(spelling ? ReportType.Spelling : ReportType.Grammar,
                       Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Reports", "Templates", template)))
            using (var fr = new FlexCelReport(true))
            {
                // The table is added under its own TableName.
                fr.AddTable(table.TableName, table);
                foreach (var name in variables)
                {
                    fr.SetValue(name, name == "ErrorTitle" ? "1 found" : "");
                }
                // Run fills the report's workbook from the table and variables before it is saved
                // to the temporary path.
                fr.Run(report.WorkBook);
                report.Save(path, false);
            }

            using (var stream = File.OpenRead(path))
            {
                var sheet = new HSSFWorkbook(stream).GetSheetAt(0);
                // LastRowNum counts from 0, so 1 is added to reach the last row; rows that hold no
                // cells come back null and are skipped.
                var rows = Enumerable.Range(0, sheet.LastRowNum + 1).Select(sheet.GetRow).Where(r => r != null)
                    .Select(r => r.Cells.Select(c => c.ToString()).ToList()).ToList();
                Assert.Contains(rows, r => r.Contains("1 found"));
                var row = Assert.Single(rows, r => r.Contains("German (Germany)"));
                // The row must match the table row cell for cell: boolean values are compared as
                // "TRUE" or "FALSE", and all other values, the integer 1 among them, by their
                // ToString.
                Assert.Equal(table.Rows[0].ItemArray.Select(v => v is bool b ? (b ? "TRUE" : "FALSE") : v.ToString()), row);
            }
        }
    }
}
