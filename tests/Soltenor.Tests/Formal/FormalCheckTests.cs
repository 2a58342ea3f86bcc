/*
 * Runs CommonPart over small source/target pairs to check each formal check family, several
 * detailed rules, a measurement fix, and a recheck after an edit. Families and Rules map a name to
 * a settings action, the error kind expected, and for Families the texts too. Families feeds
 * MemberData, so each key gives one case with the family on and one with it off. Check builds the
 * tuple left to right, so the errors are read from the shared composition after the run finishes.
 * Errors are always matched by Kind.Id, which keeps errors of other kinds out of each count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.AppSettings.Implementations;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;
using Xunit;
using Soltenor.Core.Data.Files.BlFiles.Implementations;
using Soltenor.Formal;
using Soltenor.Tests.Common;

namespace Soltenor.Tests.Formal
{
    /// <summary>
    /// One case per formal check family, run through CommonPart: the family's setting on gives
    /// the expected error kind with the expected highlight, off gives no error of that kind.
    /// </summary>
    [Collection("Core")]
    public class FormalCheckTests
    {
        private static readonly ProgramComposition Formal = ProgramComposition.Instance;

        /// <summary>
        /// Each Set action switches its family on or off. The blacklist entry also sets its word
        /// list in both cases. Highlight is null where no text is compared, as for an identical
        /// target or a missing tag pair.
        /// </summary>
        private static readonly Dictionary<string, (Action<SettingsContainer, bool> Set, string Source, string Target, CheckErrorKind Kind, string Highlight)> Families =
            new Dictionary<string, (Action<SettingsContainer, bool>, string, string, CheckErrorKind, string)>
            {
                ["omissions"] = ((s, on) => s.Formal.Omissions.TargetIdenticalToSource.Value = on,
                    "Open the settings window.", "Open the settings window.", ErrorKind.Formal.Omissions.TargetIdenticalToSource, null),
                ["untranslatables"] = ((s, on) => s.Formal.Untranslatables.IsUntranslatablesEnabled.Value = on,
                    "Restart Windows now.", "Starten Sie das System neu.", ErrorKind.Formal.Untranslatables.ForwardUntranslatableNotFound, "Windows"),
                ["blacklist"] = ((s, on) => { s.Formal.Blacklist.IsBlacklistEnabled.Value = on; s.Formal.Blacklist.BlacklistedWords.Value = new List<string> { "Rechner" }; },
                    "Start the computer.", "Starten Sie den Rechner.", ErrorKind.Formal.Blacklist.ForbiddenWordFound, "Rechner"),
                ["letter case"] = ((s, on) => s.Formal.LetterCase.IsUpperCaseAfterLowerCase.Value = on,
                    "Open the file.", "Öffnen Sie die daTei.", ErrorKind.Formal.LetterCase.UppercaseCharacterAfterLowercase, "daTei"),
                ["punctuation and spaces"] = ((s, on) => s.Formal.Punctuations.MultipleSpacing.Value = on,
                    "Open the file.", "Öffnen Sie  die Datei.", ErrorKind.Formal.Punctuations.MultipleSpacingInSuccession, "  "),
                ["quotes and apostrophes"] = ((s, on) => s.Formal.QuotesApostrophes.Quotes.Value = on,
                    "Click \"Save\".", "Klicken Sie auf \"Speichern.", ErrorKind.Formal.QuotesAndApostrophes.UnmatchedQuotationMark, "\""),
                ["numbers"] = ((s, on) => s.Formal.Numbers.InsconsistentNumbers.Value = on,
                    "Wait 15 minutes.", "Warten Sie 16 Minuten.", ErrorKind.Formal.Numbers.InconsistentNumbersInSourceAndTarget, "16"),
                ["tags"] = ((s, on) => s.Formal.Tags.InconsistentTagsInSourceAndTarget.Value = on,
                    "Click <b>Save</b>.", "Klicken Sie auf Speichern.", ErrorKind.Formal.Tags.DifferentTags, null),
                ["measurements"] = ((s, on) => s.Formal.Measurements.AreSameUnits.Value = on,
                    "The box weighs 5 kg.", "Die Kiste wiegt 5 g.", ErrorKind.Formal.Measurement.InconsistentMeasurementUnits, "5 g"),
                ["miscellaneous"] = ((s, on) => s.Formal.Miscellaneous.RepeatedWords.Value = on,
                    "Close the door.", "Schließen Sie die die Tür.", ErrorKind.Formal.Miscellaneous.RepeatedWords, "die die"),
            };

        /// <summary>
        /// The ten families give twenty cases, each key paired once with true and once with false.
        /// </summary>
        public static IEnumerable<object[]> Cases => Families.Keys.SelectMany(k => new[] { new object[] { k, true }, new object[] { k, false } });

        [Theory]
        [MemberData(nameof(Cases))]
        public void FamilyReportsItsErrorOnlyWhenSwitchedOn(string family, bool on)
        {
            var c = Families[family];
            // c.Set closes over on, so the same dictionary entry serves both the on case and the
            // off case.
            var errors = FormalCheckTests.Check(s => c.Set(s, on), (c.Source, c.Target)).Errors.Where(e => e.Kind.Id == c.Kind.Id).ToList();
            if (!on)
            {
                Assert.Empty(errors);
                return;
            }

            var error = Assert.Single(errors);
            if (c.Highlight != null)
            {
                // The highlight may lie on the source side or the target side, so the texts of
                // both highlight lists are searched.
                Assert.Contains(c.Highlight, error.Source.Highlights.Concat(error.Target.Highlights).Select(ProgramComposition.Text));
            }
        }

        /// <summary>
        /// Rules the families rest on: a Cyrillic Celsius sign is reported once, a dot inside an
        /// untranslatable ends no sentence, an unmatched quote is the mark highlighted (not an
        /// apostrophe before it), math signs in another order are reported as such, a number
        /// written in another format than the target's is reported, source words left in the
        /// target make a partially translated segment, an opening „ left unclosed between a pair of
        /// straight quotes is the mark highlighted (not the straight quotes around it), ordinals written with digits (21st, 12th) are
        /// no untranslatables.
        /// </summary>
        [Theory]
        [InlineData("degree", "It is 20 °C.", "Es sind 20°С.", 1, "°С")]
        [InlineData("sentences", "Open the file. Install Node.js now.", "Öffnen Sie die Datei. Installieren Sie Node.js jetzt.", 0, null)]
        [InlineData("quotes", "It’s \"fine\".", "It’s \"fine.", 1, "\"")]
        [InlineData("math signs", "If 5 > 3 and 2 = 2", "Wenn 2 = 2 und 5 > 3", 1, "=")]
        [InlineData("number formatting", "It costs 1,234.5 dollars.", "Es kostet 1.234,5 Dollar.", 1, "1.234,5")]
        [InlineData("partially translated", "Open the settings window now.", "Öffnen Sie the settings window jetzt.", 1, "the")]
        [InlineData("german quotes", "Click \"Save\".", "Klicken Sie auf \"„Speichern\".", 1, "„")]
        [InlineData("ordinals", "Take the 21st or 12th exit.", "Nehmen Sie die einundzwanzigste oder zwölfte Ausfahrt.", 0, null)]
        public void RuleGivesTheExpectedErrors(string rule, string source, string target, int count, string highlight)
        {
            // Each InlineData name must be a key of Rules, or the lookup throws
            // KeyNotFoundException.
            var (set, kind) = Rules[rule];
            var errors = FormalCheckTests.Check(set, (source, target)).Errors.Where(e => e.Kind.Id == kind.Id).ToList();
            Assert.Equal(count, errors.Count);
            if (highlight != null)
            {
                // Only the first target highlight of the first error is compared.
                Assert.Equal(highlight, ProgramComposition.Text(errors[0].Target.Highlights[0]));
            }
        }

        /// <summary>
        /// The sentences rule also lists Node.js as an untranslatable. Its dot then ends no
        /// sentence, both sides have two sentences, and the expected count is zero.
        /// </summary>
        private static readonly Dictionary<string, (Action<SettingsContainer>, CheckErrorKind)> Rules = new Dictionary<string, (Action<SettingsContainer>, CheckErrorKind)>
        {
            ["degree"] = (s => s.Formal.Measurements.DegreeSigns.Value = true, ErrorKind.Formal.Measurement.UsedNonLatinSignForCelsius),
            ["sentences"] = (s => { s.Formal.Omissions.DifferentAmountOfSentencesInSourceAndTarget.Value = true; s.Formal.Untranslatables.UntranslatablesList.Value = new List<string> { "Node.js" }; },
                ErrorKind.Formal.Omissions.DifferentNumberOfSentences),
            ["quotes"] = (s => s.Formal.QuotesApostrophes.Quotes.Value = true, ErrorKind.Formal.QuotesAndApostrophes.UnmatchedQuotationMark),
            ["math signs"] = (s => s.Formal.Numbers.InconsistentMathSign.Value = true, ErrorKind.Formal.Numbers.WrongSignsOrder),
            ["number formatting"] = (s => s.Formal.Numbers.IsFormattingEnabled.Value = true, ErrorKind.Formal.Numbers.InvalidNumberFormatting),
            ["partially translated"] = (s => s.Formal.Omissions.PartiallyTranslatedSegments.Value = true, ErrorKind.Formal.Omissions.PartiallyTranslatedSegment),
            ["german quotes"] = (s =>
            {
                // Adds „ “ as a quote pair to every culture's settings. The unclosed „ in the
                // target then becomes the unmatched mark instead of the straight quotes around it.
                s.Formal.QuotesApostrophes.Quotes.Value = true;
                foreach (var culture in s.CultureSettingsByCode.Values)
                {
                    culture.QuotesApostrophes.Quotes.Value.Add(new Quotes('„', '“'));
                }
            }, ErrorKind.Formal.QuotesAndApostrophes.UnmatchedQuotationMark),
            ["ordinals"] = (s => { s.Formal.Untranslatables.IsUntranslatablesEnabled.Value = true; s.Formal.Untranslatables.IncludeMixedLettersDigits.Value = true; },
                ErrorKind.Formal.Untranslatables.ForwardUntranslatableNotFound),
        };

        /// <summary>
        /// The unit a wrong target unit is fixed to is the one of the source number it was paired
        /// with, not the first source number of the same value.
        /// </summary>
        [Fact]
        public void MeasurementFixTakesTheUnitOfThePairedSourceNumber()
        {
            // The source has two 5s, the first with kg and the second with m. The target's "5 g"
            // pairs with the second, so the fix writes "5m" and leaves "5 kg" as it was.
            var (_, errors) = FormalCheckTests.Check(s => s.Formal.Measurements.AreSameUnits.Value = true,
                ("It weighs 5 kg and is 5 m long.", "Sie wiegt 5 kg und ist 5 g lang."));
            var error = Assert.IsAssignableFrom<FixableError>(Assert.Single(errors, e => e.Kind.Id == ErrorKind.Formal.Measurement.InconsistentMeasurementUnits.Id));

            error.Fix();
            Assert.Equal("Sie wiegt 5 kg und ist 5m lang.", error.Tu.Target.Views.OmitTags.Text);
        }

        [Fact]
        public void EditingTheTargetRechecksTheUnitAndClearsItsError()
        {
            var kind = ErrorKind.Formal.Miscellaneous.RepeatedWords;
            var (file, errors) = FormalCheckTests.Check(s => s.Formal.Miscellaneous.RepeatedWords.Value = true,
                ("Close the door.", "Schließen Sie die die Tür."), ("Open the door.", "Öffnen Sie die die Tür."));
            Assert.Equal(2, errors.Count(e => e.Kind.Id == kind.Id));

            var edited = file.TranslationUnits[0];
            // Updating the first target is expected to recheck that unit alone. Afterwards only
            // the second unit's RepeatedWords error remains in the composition.
            edited.Target.Update(TagElementFactory.CreateElements("Schließen Sie die Tür.").ToList());

            var left = Assert.Single(Formal.Errors<CommonError>(), e => e.Kind.Id == kind.Id);
            Assert.Same(file.TranslationUnits[1], left.Tu);
        }

        /// <summary>Runs CommonPart over one file of the given units, as the check run does: the file and the errors found.</summary>
        internal static (BlFile File, List<CommonError> Errors) Check(Action<SettingsContainer> configure, params (string Source, string Target)[] texts) =>
            (Formal.Check(typeof(CommonPart), configure, texts), Formal.Errors<CommonError>());
    }
}
