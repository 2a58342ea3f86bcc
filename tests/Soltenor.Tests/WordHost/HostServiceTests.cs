/*
 * Composes the Word host's assembly with MEF and drives its spelling and grammar services by
 * contract name. HostContainer first points the Word dictionaries variable at data/wordhost in the
 * output folder. Each test builds and disposes its own container. Word builds a check request for
 * one word. The spelling test starts the service, checks right and wrong words, asks for
 * suggestions, then closes it. The grammar test first checks that ToSuggestions formats errors as
 * the client parses them, then runs the service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using Soltenor.Com.Client;
using Soltenor.Com.Host;
using Soltenor.Com.Host.WordGrammarCheck;
using Soltenor.Com.Shmeme;
using Xunit;

namespace Soltenor.Tests.WordHost
{
    public class HostServiceTests
    {
        private static CompositionContainer HostContainer()
        {
            // The variable is set before the container and its services are made, so they can find
            // the dictionary files.
            Environment.SetEnvironmentVariable(Microsoft.Office.Interop.Word.Application.DictionariesVariable,
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "wordhost"));
            // The host's ServerDispatcher.Run composes its entry assembly the same way.
            return new CompositionContainer(new AssemblyCatalog(typeof(WordGrammarImplementation).Assembly));
        }

        private static CheckRequest Word(string word) => CheckRequest.CreateBuilder().SetLanguageId(1033).SetWord(word).Build();

        [Fact]
        public void WordAutomation_OverWordStandIn_StartsChecksAndSuggests()
        {
            using var container = HostContainer();
            // The export is looked up by contract name as object and then cast, so a missing
            // export or a wrong type fails here.
            var service = (IWordSpellingService)container.GetExportedValue<object>("WordAutomation");
            // Start reports the languages it loaded, and the test expects exactly one.
            Assert.Equal(new[] { 1033 }, service.Start(None.DefaultInstance).LanguageIdList);
            Assert.True(service.CheckWord(Word("houses")).Correct);
            var wrong = service.CheckWord(Word("hous"));
            Assert.False(wrong.Correct);
            Assert.Contains("house", wrong.SuggestionsList);
            var suggestions = service.GetSuggestions(Word("wrold"));
            Assert.False(suggestions.Correct);
            Assert.Contains("world", suggestions.SuggestionsList);
            // Close is called last, after every check.
            service.Close(None.DefaultInstance);
        }

        [Fact]
        public void GrammarAutomation_FormatsErrorsAsTheClientEngineParsesThem()
        {
            var agreement = new ErrorData(5, 8, new List<Tuple<string, string>> { Tuple.Create("Subject-verb agreement", "are") });
            var located = new ErrorData(1, 6, "cats is");
            // Traced: offsets drop by one (5,8 to 4,7 and 1,6 to 0,5). The located-text error gets
            // an empty description. Undefined adds no line.
            var lines = new[] { agreement, located, ErrorData.Undefined }.SelectMany(WordGrammarImplementation.ToSuggestions).ToList();
            Assert.Equal(new[] { "4|7|Subject-verb agreement|are", "0|5||cats is" }, lines);
            // 018 WordGrammarEngine.ParseSuggestions: Split('|'), two int offsets, description, suggestion
            Assert.All(lines, l => { var p = l.Split('|'); Assert.Equal(4, p.Length); int.Parse(p[0]); int.Parse(p[1]); });

            using var container = HostContainer();
            var service = (WordGrammar.IWordGrammarService)container.GetExportedValue<object>("GrammarAutomation");
            // A dispatcher is built around the service and disposed at once, before Start is
            // called.
            using (new ServerDispatcher(0, service)) { }
            service.Start(None.DefaultInstance);
            // the Word stand-in has no grammar checker, so it flags nothing
            Assert.True(service.CheckGrammar(Word("The cats is here.")).Correct);
            service.Close(None.DefaultInstance);
        }
    }
}
