/*
 * Implements a checker whose result never depends on its input: Check builds its result from true
 * for any word and options, and AddWord and Remove change nothing. The only per-instance data are
 * the message and description passed to the constructor. These are returned unchanged, and
 * CheckerType always reports Fake.
 */
using System.Collections.Generic;
using Soltenor.Spelling.Checks.Checkers.Interfaces;
using Soltenor.Spelling.Domain;
using Soltenor.Utilities.Languages;

namespace Soltenor.Spelling.Checks.Checkers.Implementations
{
    internal class FakeSpellingChecker : IFakeSpellingChecker
    {
        private readonly string _message;
        private readonly string _description;
        public SpellingCheckerType CheckerType => SpellingCheckerType.Fake;

        public FakeSpellingChecker(string message, string description)
        {
            _message = message;
            _description = description;
        }

        /// <summary>
        /// Virtual, so a subclass can compute the message instead of returning the stored one.
        /// </summary>
        public virtual string GetErrorMessage()
        {
            return _message;
        }

        public virtual string GetErrorDescription()
        {
            return _description;
        }

        /// <summary>
        /// The language and word are ignored; no state is kept, so a later Check is unaffected.
        /// </summary>
        public void AddWord(Language language, string word)
        {
        }

        public void Remove(Language language, IEnumerable<string> words)
        {
        }

        /// <summary>
        /// Neither the word nor the options are read.
        /// </summary>
        public CheckSpellingResult Check(string word, SpellingOptions options)
        {
            return new CheckSpellingResult(true);
        }
    }
}
