/*
 * Drives ConsistencyPart over small English-to-German files through the shared composition. It
 * covers which filters merge two variant texts into one group, how an edit made through Edit
 * rechecks a group or drops units, and how Fix writes the chosen target into every unit of its
 * group. Each test loads fresh settings and a new file through Check, then reads the found errors
 * back from the error storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.AppSettings.Implementations;
using Soltenor.Core.AppSettings.SpecificSettings.Inconsistencies;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;
using Xunit;
using Soltenor.Consistency;
using Soltenor.Tests.Common;

namespace Soltenor.Tests.Consistency
{
    /// <summary>
    /// Target inconsistency (one source, several targets) and source inconsistency (one target,
    /// several sources) through ConsistencyPart, with its filters, the recheck after an edit and the fix.
    /// </summary>
    [Collection("Core")]
    public class ConsistencyTests
    {
        private static readonly ProgramComposition Consistency = ProgramComposition.Instance;

        // Two texts that differ only in what the filter ignores (case, numbers, tags, punctuation).
        private static readonly Dictionary<string, (Action<InconsistencySubSettings, bool> Set, string First, string Second, bool FoundWhenOff)> Filters =
            new Dictionary<string, (Action<InconsistencySubSettings, bool>, string, string, bool)>
            {
                // Each entry holds a setter for one filter, two variants that differ only in what
                // that filter ignores, and whether the pair is grouped as an inconsistency when
                // the filter is off.
                ["case"] = ((s, on) => s.IgnoreCase.Value = on, "Datei öffnen", "datei Öffnen", true),
                ["numbers"] = ((s, on) => s.IgnoreNumbers.Value = on, "Seite 3 öffnen", "Seite 03 öffnen", true),
                ["punctuation"] = ((s, on) => s.CheckOnlyWords.Value = on, "Datei öffnen.", "Datei öffnen!", true),
                // Tags are skipped when texts are compared, so they never split a group either way.
                ["tags"] = ((s, on) => s.WithoutTags.Value = on, "Datei <b>öffnen</b>", "Datei öffnen", false),
            };

        /// <summary>
        /// There are 2 sides × 4 filters × 2 switch states, which gives 16 cases.
        /// </summary>
        public static IEnumerable<object[]> Cases =>
            from side in new[] { "target", "source" } from f in Filters.Keys from o in new[] { true, false } select new object[] { side, f, o };

        [Theory]
        [MemberData(nameof(Cases))]
        public void InconsistencyIsFoundUnlessTheFilterIgnoresTheDifference(string side, string filter, bool on)
        {
            var f = Filters[filter];
            var target = side == "target";
            var kind = target ? ErrorKind.Consistency.TargetInconsistency : ErrorKind.Consistency.SourceInconsistency;
            // The shared side is the same text in every unit; the other side holds the two variants.
            var texts = target
                ? new[] { ("Open the file", f.First), ("Open the file", f.Second), ("Close the file", "Datei schließen") }
                : new[] { (f.First, "Open the file"), (f.Second, "Open the file"), ("Datei schließen", "Close the file") };
            // Only the kind under test is enabled, and the filter is set on that side's
            // sub-settings, so the other side's settings do not decide the outcome.
            Consistency.Check(typeof(ConsistencyPart), s =>
            {
                s.Inconsistency.TargetInconsistency.Value = target;
                s.Inconsistency.SourceInconsistency.Value = !target;
                f.Set(target ? (InconsistencySubSettings)s.Inconsistency.TargetSettings : s.Inconsistency.SourceSettings, on);
            }, texts);

            var errors = Consistency.Errors<ConsistencyError>();
            // Switching the filter on hides the difference. For tags, FoundWhenOff is false, so
            // both switch states expect no error.
            if (on || !f.FoundWhenOff)
            {
                Assert.Empty(errors);
                return;
            }
            var error = Assert.Single(errors);
            Assert.Equal(kind.Id, error.Kind.Id);
            // The variants come back in unit order, and the third unit stays out of the group
            // because its shared side differs.
            Assert.Equal(new[] { f.First, f.Second }, error.InconsistencyUnits.Select(u => target ? u.TargetText : u.SourceText));
        }

        [Fact]
        public void EditingATargetRechecksItsGroup()
        {
            // All three units share the source, and their targets hold two variants, so one error
            // is found.
            var file = Consistency.Check(typeof(ConsistencyPart), s => s.Inconsistency.TargetInconsistency.Value = true,
                ("Open the file", "Datei öffnen"), ("Open the file", "Öffnen Sie die Datei"), ("Open the file", "Datei öffnen"));
            var error = Assert.Single(Consistency.Errors<ConsistencyError>());
            var units = file.TranslationUnits;

            // Changing the odd target to yet another text keeps the same error object and updates
            // its texts in place.
            Edit(units[1], "Datei aufmachen");
            Assert.Same(error, Assert.Single(Consistency.Errors<ConsistencyError>()));
            Assert.Equal(new[] { "Datei öffnen", "Datei aufmachen", "Datei öffnen" }, error.InconsistencyUnits.Select(u => u.TargetText));

            // Once all three targets are equal again, the recheck removes the error.
            Edit(units[1], "Datei öffnen");
            Assert.Empty(Consistency.Errors<ConsistencyError>());
        }

        [Fact]
        public void RecheckLeavesOutUnitsWhoseTargetWasEmptied()
        {
            // Two units sharing a target make a source inconsistency; emptying the targets of two
            // others must not group them as one more (units with an empty target are not checked).
            var file = Consistency.Check(typeof(ConsistencyPart), s => s.Inconsistency.SourceInconsistency.Value = true,
                ("Open the file", "Datei öffnen"), ("Open this file", "Datei öffnen"), ("Close", "Schließen"), ("Save", "Speichern"));
            Assert.Single(Consistency.Errors<ConsistencyError>());

            // Without the empty-target rule, units 2 and 3 would share the target "" with two
            // sources and form a second group.
            Edit(file.TranslationUnits[2], "");
            Edit(file.TranslationUnits[3], "");
            Assert.Equal("Datei öffnen", Assert.Single(Consistency.Errors<ConsistencyError>()).TargetText);
        }

        [Fact]
        public void FixAppliesTheChosenTarget()
        {
            var file = Consistency.Check(typeof(ConsistencyPart), s => s.Inconsistency.TargetInconsistency.Value = true,
                ("Open the file", "Datei öffnen"), ("Open the file", "Öffnen Sie die Datei"), ("Open the file", "Datei aufmachen"));
            var error = Assert.Single(Consistency.Errors<ConsistencyError>());

            var chosen = error.InconsistencyUnits.Single(u => u.TargetText == "Öffnen Sie die Datei");
            // Fix copies the chosen target into every unit of the group, so all three match and
            // the error is cleared.
            chosen.Error.Fix(chosen);

            Assert.All(file.TranslationUnits, tu => Assert.Equal("Öffnen Sie die Datei", tu.Target.Views.Original.Text));
            Assert.Empty(Consistency.Errors<ConsistencyError>());
        }

        [Fact]
        public void FixIgnoringNumbersPutsTheUnitsOwnTagsWhereTheChosenTargetHasTags()
        {
            // With numbers ignored, the two targets still differ in their words and are grouped.
            // Fixing toward unit 0 writes its text into unit 1 but keeps unit 1's own <i> tag
            // where unit 0 had <b>, which gives "Datei <i>1</i> öffnen".
            var file = Consistency.Check(typeof(ConsistencyPart), s =>
            {
                s.Inconsistency.TargetInconsistency.Value = true;
                ((InconsistencySubSettings)s.Inconsistency.TargetSettings).IgnoreNumbers.Value = true;
            }, ("Open file 1", "Datei <b>1</b> öffnen"), ("Open file 1", "<i>Öffnen</i> Sie Datei 1"));
            var error = Assert.Single(Consistency.Errors<ConsistencyError>());

            var chosen = error.InconsistencyUnits.Single(u => u.Tu == file.TranslationUnits[0]);
            chosen.Error.Fix(chosen);

            Assert.Equal("Datei <i>1</i> öffnen", file.TranslationUnits[1].Target.Views.Original.Text);
        }

        /// <summary>
        /// Replaces the target's elements, split the same way as the file's texts; the rechecks
        /// asserted above follow from this update.
        /// </summary>
        internal static void Edit(ITranslationUnit tu, string target) =>
            tu.Target.Update(TagElementFactory.CreateElements(target).ToList());
    }
}
