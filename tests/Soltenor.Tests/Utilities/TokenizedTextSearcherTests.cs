using System.Collections.Generic;
using System.Linq;
using Soltenor.Utilities.Texts;
using Soltenor.Utilities.Texts.Tokenization;
using Xunit;

namespace Soltenor.Tests.Utilities
{
    public class TokenizedTextSearcherTests
    {
        private static List<TextToken> Words(string text) =>
            text.Split(' ').Select((w, i) => new TextToken(i, w)).ToList();

        [Fact]
        public void FindsEveryOccurrenceOfTheTokenRun()
        {
            var found = TokenizedTextSearcher.FindSublistOccurrences(Words("q a b a a b"), Words("a b"));

            Assert.Equal(new[] { 1, 4 }, found.Select(o => o.Index));
            // A candidate next to an earlier one that matches, but not matching itself, leaves that match found.
            Assert.Equal(new[] { 0 }, TokenizedTextSearcher.FindSublistOccurrences(Words("a a b"), Words("a a")).Select(o => o.Index));
        }
    }
}
