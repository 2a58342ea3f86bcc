using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.AppSettings.SpecificSettings.Custom;
using Soltenor.Custom.Models;
using Soltenor.Custom.Services.Interfaces;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.Serialization;
using Xunit;
using Soltenor.Core.Data.Files.BlFiles.Implementations;
using Soltenor.Custom;
using Soltenor.Core.Checking.Errors;
using Soltenor.Tests.Common;

namespace Soltenor.Tests.Custom
{
    /// <summary>
    /// A check list imported from each format the open dialog offers, run by CustomPart over units
    /// in two languages; the export and import round trip.
    /// </summary>
    [Collection("Core")]
    public class CustomCheckTests
    {
        private static readonly ProgramComposition Custom = ProgramComposition.Instance;

        internal static string Data(string name) => ProgramComposition.Data("custom", name);

        /// <summary>A file from English into the given language, one unit per source/target pair.</summary>
        internal static BlFile FileInto(string targetLanguage, params (string Source, string Target)[] texts) =>
            Custom.FileInto("/custom/" + Guid.NewGuid() + ".txt", targetLanguage, texts);

        /// <summary>
        /// Loads settings with the user-defined checks on and the given entries, then runs CustomPart
        /// over the units of the given files, as the check run does.
        /// </summary>
        internal static List<CustomError> Check(IEnumerable<CustomCheckEntry> entries, params BlFile[] files)
        {
            Custom.LoadSettings(s =>
            {
                s.Custom.IsCustomCheckEnabled.Value = true;
                foreach (var entry in entries)
                {
                    s.Custom.Entries.Value.Add(entry);
                }
            });
            Custom.Check(typeof(CustomPart), files.SelectMany(f => f.TranslationUnits).ToList());
            return Custom.Errors<CustomError>();
        }

        internal static async Task<List<CustomCheckEntry>> Import(string path) =>
            (await Custom.Get<ICustomEntryService>().ImportAsync(File.Exists(path) ? path : Data(path))).ToList();

        // Each file holds a check "Forbidden Rechner" (for German only in the .vchecks file, which
        // names languages by the program's codes; for every language in the others) and one entry
        // that does not run (inactive, or power syntax that the settings import leaves to the user).
        [Theory]
        [InlineData("checks.vchecks", false)]
        [InlineData("checks.rgx", true)]
        [InlineData("checks.sdlqasettings", true)]
        [InlineData("checks.xbckl", true)]
        public async Task ImportedCheckListFindsItsMatchesInUnitsOfItsLanguages(string file, bool inFrench)
        {
            var entries = await Import(file);
            Assert.Equal(2, entries.Count);
            var runnable = entries.Where(e => !e.SourceSettings.PowerSyntax.Value && !e.TargetSettings.PowerSyntax.Value).ToList();

            var german = FileInto("de-DE", ("Start the computer.", "Starten Sie den Rechner."), ("Close the window.", "Schließen Sie das Fenster."));
            var french = FileInto("fr-FR", ("Start the computer.", "Démarrez le Rechner."), ("Close the window.", "Fermez la fenêtre."));
            var errors = Check(runnable, german, french);

            Assert.All(errors, e => Assert.StartsWith("Forbidden Rechner (", e.Kind.Message));
            var units = inFrench ? new[] { german.TranslationUnits[0], french.TranslationUnits[0] } : new[] { german.TranslationUnits[0] };
            Assert.Equal(units, errors.Select(e => e.Tu));
            Assert.All(errors, e => Assert.Equal("Rechner", FoundText(e)));
        }

        [Fact]
        public async Task InactiveAndUnknownRulesArriveInactive()
        {
            Assert.Equal(new[] { true, false }, (await Import("checks.rgx")).Select(e => e.IsActive.Value));
            var sdlQa = await Import("checks.sdlqasettings");
            Assert.Equal(new[] { true, false }, sdlQa.Select(e => e.IsActive.Value));
            Assert.Equal(SearchMode.TargetNotSource, sdlQa[0].CheckType.Value);
            Assert.True((await Import("checks.xbckl"))[1].TargetSettings.PowerSyntax.Value);
        }

        [Fact]
        public async Task ExportThenImportGivesTheSameList()
        {
            var entries = await Import("checks.vchecks");
            var all = Custom.Get<ILanguageService>().GetAll(true).Select(l => (object)l.Code).ToList();
            Assert.Equal(all, entries[1].TargetLanguageIds.Value);

            // As the settings export writes it: a copy of the settings, "ALL" for an entry with every language.
            var json = Custom.Get<IJsonSerializationService>();
            var settings = new CustomSettings();
            entries.ForEach(settings.Entries.Value.Add);
            var copy = json.Deserialized<CustomSettings>(json.Serialized(settings));
            foreach (var entry in copy.Entries.Value.Where(e => e.TargetLanguageIds.Value.Count >= all.Count))
            {
                entry.TargetLanguageIds.Value = new List<object> { "ALL" };
            }
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".vchecks");
            json.Serialized(new CustomChecksExportContainer { ExportDate = DateTime.UtcNow, Settings = copy }, path);

            var imported = await Import(path);
            Assert.Equal(entries.Select(Describe), imported.Select(Describe));
        }

        private static string Describe(CustomCheckEntry e) =>
            $"{e.Id.Value}|{e.Name.Value}|{e.Group.Value}|{e.IsActive.Value}|{e.CheckType.Value}|{e.SourceSettings}|{e.TargetSettings}|{string.Join(",", e.TargetLanguageIds.Value)}";

        private static string FoundText(Soltenor.Core.Checking.Errors.CheckError e) =>
            string.Concat(e.Target.Highlights.SelectMany(h => h.Ranges).Select(r => r.Element.Text.Substring(r.Start, r.End - r.Start + 1)));
    }
}
