/*
 * Two tests of the grammar check. The first turns grammar on through ProgramComposition.Check and
 * expects one problem naming German and no GrammarError. The second builds English to Nynorsk
 * units and creates the grammar check from its factory. It then reaches by reflection into the
 * grammar engine factory's Word engine, gives that engine a WordGrammarService dispatching to
 * HostAnswers, and marks it started. CheckUnits then turns the canned host answers into grammar
 * errors without a pipe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Soltenor.Com.Client;
using Soltenor.Com.Host;
using Soltenor.Com.Host.WordGrammarCheck;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Data.Files.BlFiles.Implementations;
using Soltenor.Core.Domain.Enums;
using Soltenor.Core.Segments;
using Soltenor.Core.Tasks;
using Soltenor.Core.Tasks.TaskProgress;
using Soltenor.Core.Messaging;
using Soltenor.Grammar;
using Soltenor.Grammar.Checks.Engines;
using Soltenor.Utilities.Languages;
using Xunit;
using Soltenor.Tests.Common;

namespace Soltenor.Tests.Spelling
{
    /// <summary>
    /// Grammar runs in Word through the Word host, whose pipe transport is Windows-only: without it
    /// the check reports its problem; the host's answers are handed to the engine in process.
    /// </summary>
    [Collection("Core")]
    public class GrammarTests
    {
        /// <summary>
        /// The program's single composition; state set here stays for the other tests in the "Core"
        /// collection.
        /// </summary>
        private static readonly ProgramComposition Spelling = ProgramComposition.Instance;

        [Fact]
        public void GrammarWithoutWordReportsItsProblemAndRunsNoCheck()
        {
            // Problems already raised are taken out first, so the Single below sees only the
            // problem raised by this check.
            Spelling.TakeProblems();
            Spelling.Check(typeof(GrammarPart), s => s.Spelling.GrammarCheck.Value = true, ("The cats is here.", "Die Katzen ist hier."));

            var problem = Assert.Single(Spelling.TakeProblems());
            Assert.Equal(ProblemType.Grammar, problem.Type);
            Assert.Contains("German", problem.Message);
            Assert.Empty(Spelling.Errors<GrammarError>());
        }

        /// <summary>
        /// Host side of the "GrammarAutomation" service: answers each text with the host's
        /// "start|end|description|suggestion" lines for the given Word errors.
        /// </summary>
        private sealed class HostAnswers : WordGrammar.IWordGrammarService
        {
            private readonly ErrorData[] _errors;

            public HostAnswers(params ErrorData[] errors) { _errors = errors; }

            /// <summary>
            /// The answer is marked correct only when no errors were given. Each ErrorData is
            /// expanded into host suggestion lines by WordGrammarImplementation.ToSuggestions, and
            /// all of them go into one response.
            /// </summary>
            public CheckResponse CheckGrammar(CheckRequest checkRequest) => CheckResponse.CreateBuilder()
                .SetCorrect(_errors.Length == 0)
                .AddRangeSuggestions(_errors.SelectMany(WordGrammarImplementation.ToSuggestions))
                .Build();

            /// <summary>
            /// Start and the two lifecycle calls do nothing but answer, as the check needs no real
            /// Word session.
            /// </summary>
            public StartResponse Start(None none) => StartResponse.CreateBuilder().Build();
            public None Stop(None none) => none;
            public None Close(None none) => none;
        }

        [Fact]
        public void WordAnswersBecomeGrammarErrors()
        {
            // Norwegian Nynorsk is checked in Word's Norwegian (the engine's own mapping).
            var languages = Spelling.Get<ILanguageService>();
            // The pair for both units below: English source, Norwegian Nynorsk target.
            var pair = new LanguagePair(languages.Get("en-US"), languages.Get("nn-NO"));
            ITranslationUnit Unit(string source, string target) => new TranslationUnit(
                new Segment(TagElementFactory.CreateElements(source), true, languages), new Segment(TagElementFactory.CreateElements(target), true, languages));
            var units = new List<ITranslationUnit> { Unit("The cats is here.", "Kattane er her."), Unit("Dogs are here.", "Hundane er her.") };
            new BlFile("/grammar/" + Guid.NewGuid() + ".txt", units, pair);

            // Exactly one registered check factory may be of the grammar part type.
            var factory = Spelling.Container.GetExportedValues<ICheckFactory>().Single(f => f.PartType == CheckPartType.Grammar);
            var check = factory.CreateCheck(new CheckCriteria { Languages = pair });

            // The engine's host connection carries the host's answers in process (no pipe here).
            var engine = Spelling.Get<IGrammarEngineFactory>().GetType().GetField("_wordEngine", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(Spelling.Get<IGrammarEngineFactory>());
            // Positions count from 1: "Kattane" is characters 1 to 7 of "Kattane er her." and "er"
            // is characters 9 to 10, the two wrong words asserted below. The first error carries
            // two agreement suggestions, and the second carries the single suggestion "er".
            var host = new HostAnswers(new ErrorData(1, 7, new List<Tuple<string, string>> { Tuple.Create("Agreement", "Katten"), Tuple.Create("Agreement", "Kattar") }),
                new ErrorData(9, 10, "er"));
            engine.GetType().GetField("_wordGrammarService", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(engine, new WordGrammar.WordGrammarService(new WordGrammar.WordGrammarService.Dispatch(host)));
            // Marks the engine as started, so it treats the injected service as the running host.
            engine.GetType().GetField("_isStarted", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(engine, true);

            // Only the first unit is checked, with progress reported on the event bus for a total
            // of 1. Ordering by the wrong word puts "er" before "Kattane".
            var errors = check.CheckUnits(units.Take(1).ToList(), new TaskCriteria { Progress = new EventBusProgress(Spelling.Get<IEventBus>(), 1, "") })
                .Cast<GrammarError>().OrderBy(e => e.WrongWord).ToList();

            Assert.Equal(2, errors.Count);
            Assert.Equal("Kattane", errors[1].WrongWord);
            Assert.Equal("Agreement", errors[1].Description);
            // Sorted in descending order, "Katten" comes before "Kattar" because their fifth
            // letters are e and a.
            Assert.Equal(new[] { "Katten", "Kattar" }, errors[1].Suggestions.OrderByDescending(x => x));
            // The single highlight on the target covers just the wrong word.
            Assert.Equal("Kattane", ProgramComposition.Text(Assert.Single(errors[1].Target.Highlights)));
            Assert.Equal("er", errors[0].WrongWord);
            Assert.Equal(new[] { "er" }, errors[0].Suggestions);
        }
    }
}
