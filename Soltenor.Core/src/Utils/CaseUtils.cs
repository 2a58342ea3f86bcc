/*
 * Cycles the casing of every letter run in a string: all upper becomes lower, all lower becomes
 * title case, and anything else becomes upper. GetWordCase tags each run with flags,
 * SwitchToNextCase picks one target from all the flags, and WordToCase rewrites each run. Repeated
 * calls go "HELLO world" to "HELLO WORLD" to "hello world" to "Hello World" and back to "HELLO
 * WORLD".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Soltenor.Core.Utils
{
    public static class CaseUtils
    {
        /// <summary>
        /// Only Lu and Ll letters form words, so digits, apostrophes and other characters split
        /// them.
        /// </summary>
        private static readonly Regex CasingWordRegex = new Regex(@"[\p{Lu}\p{Ll}]+");

        private static WordCaseState GetWordCase(string word)
        {
            // Flags combine: "A" is both Upper and Title, while a mixed run like "aB" stays No.
            WordCaseState state = WordCaseState.No;

            if (word.All(Char.IsUpper))
            {
                state |= WordCaseState.Upper;
            }
            if (word.All(Char.IsLower))
            {
                state |= WordCaseState.Lower;
            }

            if ((word.Length > 0) && (Char.IsUpper(word, 0)) && (word.Skip(1).All(Char.IsLower)))
            {
                state |= WordCaseState.Title;
            }

            return state;
        }

        public static bool SwitchToNextCase(string origin, CultureInfo culture, out string switched)
        {
            switched = origin;
            var matches = CasingWordRegex.Matches(origin).Cast<Match>().ToList();
            if (matches.Count == 0)
            {
                // With no letters, switched keeps the original string and false is returned.
                return false;
            }
            var states = matches.Select((Match m) => GetWordCase(m.Value)).Eval();
            WordCaseState toCase;
            if (states.All(c => (c & WordCaseState.Upper) == WordCaseState.Upper))
            {
                toCase = WordCaseState.Lower;
            }
            else if (states.All(c => (c & WordCaseState.Lower) == WordCaseState.Lower))
            {
                toCase = WordCaseState.Title;
            }
            else
            {
                toCase = WordCaseState.Upper;
            }
            StringBuilder builder = new StringBuilder(origin);
            // Replacing from the last match backwards keeps earlier matches' Index values valid
            // even if a rewrite changes length.
            matches.Reverse();
            foreach (var m in matches)
            {
                builder.Remove(m.Index, m.Length).Insert(m.Index, WordToCase(m.Value, toCase, culture));
            }
            switched = builder.ToString();
            return true;
        }

        private static string WordToCase(string word, WordCaseState state, CultureInfo culture)
        {
            switch (state)
            {
                case WordCaseState.Upper:
                    return word.ToUpper(culture);

                case WordCaseState.Lower:
                    return word.ToLower(culture);

                case WordCaseState.Title:
                    if (word.Length == 0)
                    {
                        return word;
                    }
                    return Char.ToUpper(word[0], culture) + word.Substring(1, word.Length - 1).ToLower(culture);

                // Only the three single flags are valid targets; No or combined flags throw.
                default:
                    throw new ArgumentException("Invalid casing state", "state");
            }
        }
    }
}
