/*
 * Tests how custom ignore rules decide for a unit and for an error, and how rule expressions are
 * evaluated. The first test loads its settings into the shared settings service and then changes
 * them in place. The second runs the formal check through FormalCheckTests.Check. The third gives
 * the expression parser fixed truth values.
 */
using System;
using System.Linq;
using Soltenor.Core.AppSettings.Enums;
using Soltenor.Core.AppSettings.Implementations;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Checking.Services.CustomIgnoresParsing.Parsers;
using Xunit;
using Soltenor.Tests.Common;

namespace Soltenor.Tests.Core
{
    [Collection("Core")]
    public class CustomIgnoreTests
    {
        private static readonly ProgramComposition Core = ProgramComposition.Instance;

        [Fact]
        public void IgnoreRulesDecideForAUnit()
        {
            // Both source and target contain "OK", so both entry expressions find a match in this
            // unit.
            var unit = Core.File("ignore.txt", ("Press OK to continue", "OK drücken, um fortzufahren")).TranslationUnits[0];
            var settings = new SettingsContainer();
            settings.CustomIgnore.IsCustomIgnoreEnabled.Value = true;
            var rule = new CustomIgnoreRule();
            rule.Name.Value = "buttons";
            rule.ErrorKind.Value = ErrorKind.Formal.Omissions.TargetIdenticalToSource;
            rule.Expression.Value = "OK";
            settings.CustomIgnore.IgnoreRules.Value.Add(rule);
            var entry = new CustomIgnoreEntry(rule.Id.Value);
            entry.EntryName.Value = "OK";
            entry.Position.Value = CustomIgnorePosition.IgnoreHighlighting;
            entry.SourceEntrySettings.Expression.Value = "OK";
            entry.TargetEntrySettings.Expression.Value = "OK";
            settings.CustomIgnore.IgnoreEntries.Value.Add(entry);
            // The later steps change these same settings objects without loading them again, so
            // the test relies on the service reading them as they are at each call.
            Core.Get<IAppSettingsService>().Load(settings);
            var ignores = Core.Get<ICustomIgnoresService>();

            // In the mode set by default, the matching rule removes the error and reports its
            // name.
            var removed = ignores.ShouldBeIgnored(unit, rule.ErrorKind.Value, null, null);
            Assert.True(removed.IsIgnored);
            Assert.Equal("buttons", removed.MatchedRuleName);

            settings.CustomIgnore.IgnoreMode.Value = CustomIgnoreMode.MarkAsNoError;
            var marked = ignores.ShouldBeIgnored(unit, rule.ErrorKind.Value, null, null);
            Assert.False(marked.IsIgnored);
            Assert.True(marked.ShouldMarkAsNoError);

            // "Abbrechen" does not occur in the target, so the entry no longer matches and the
            // error is not marked.
            entry.TargetEntrySettings.Expression.Value = "Abbrechen";
            Assert.False(ignores.ShouldBeIgnored(unit, rule.ErrorKind.Value, null, null).ShouldMarkAsNoError);
        }

        /// <summary>
        /// A rule that marks one run of repeated punctuation as no error marks the unit's error only
        /// when it marks every run the error covers.
        /// </summary>
        [Theory]
        [InlineData("Ja!!", true)]
        [InlineData("Wirklich?? Ja!!", false)]
        public void MarkedRunsMarkTheErrorOnlyWhenNoOtherRunIsLeft(string target, bool marked)
        {
            // "Ja!!" holds one run, which the entry matches. "Wirklich?? Ja!!" also holds "??",
            // which the entry leaves unmatched, so the error stays unmarked.
            var errors = Formal.FormalCheckTests.Check(s =>
            {
                s.Formal.Punctuations.DoublePunctuation.Value = true;
                s.CustomIgnore.IsCustomIgnoreEnabled.Value = true;
                s.CustomIgnore.IgnoreMode.Value = CustomIgnoreMode.MarkAsNoError;
                var rule = new CustomIgnoreRule();
                rule.Name.Value = "emphasis";
                rule.ErrorKind.Value = ErrorKind.Formal.Punctuations.MultiplePunctuations;
                rule.Expression.Value = "bang";
                s.CustomIgnore.IgnoreRules.Value.Add(rule);
                var entry = new CustomIgnoreEntry(rule.Id.Value);
                entry.EntryName.Value = "bang";
                entry.Position.Value = CustomIgnorePosition.IgnoreHighlighting;
                entry.TargetEntrySettings.Expression.Value = "!!";
                s.CustomIgnore.IgnoreEntries.Value.Add(entry);
            }, ("Really? Yes!", target)).Errors;

            // Both targets must yield exactly one repeated-punctuation error, whatever the number
            // of runs.
            var error = Assert.Single(errors, e => e.Kind.Id == ErrorKind.Formal.Punctuations.MultiplePunctuations.Id);
            Assert.Equal(marked, error.IsIgnored);
        }

        [Theory]
        [InlineData("A AND B OR C AND D", true)]
        [InlineData("C AND D OR A AND B", true)]
        [InlineData("A OR C AND D", true)]
        [InlineData("C OR A AND D", false)]
        [InlineData("C OR A AND D OR B", true)]
        [InlineData("(A) AND B", true)]
        [InlineData("(C OR A) AND (B OR D)", true)]
        [InlineData("((C OR D)) OR C", false)]
        public void RuleExpressionsBindAndBeforeOr(string expression, bool expected)
        {
            // A and B are true, C and D false. "A OR C AND D" gives A OR (C AND D), which is true,
            // where left-to-right would give (A OR C) AND D, which is false.
            var values = new[] { "A", "B" }.ToDictionary(x => x, x => true);
            values["C"] = values["D"] = false;
            Assert.Equal(expected, Core.Get<IBooleanExpressionsParser>().CalculateExpressionValue(expression, values));
        }
    }
}
