/*
 * Holds a spelling verdict and a delegate that builds suggestions only when it is invoked.
 */
using System;
using System.Collections.Generic;

namespace Soltenor.Spelling.Domain
{
    public class CheckSpellingResult
    {
        public CheckSpellingResult(bool isCorrect, Func<List<string>> suggestions)
        {
            IsCorrect = isCorrect;
            GetSuggestions = suggestions;
        }

        /// <summary>
        /// The verdict-only form supplies a delegate that returns a new empty list on every call.
        /// </summary>
        public CheckSpellingResult(bool isCorrect) : this(isCorrect, () => new List<string>())
        {

        }

        public bool IsCorrect { get; private set; }
        public Func<List<string>> GetSuggestions { get; private set; }
    }
}
