// Stand-in for DevExpress.XtraSpellChecker's suggestions: SuggestionsHelper (suggestions from every dictionary of a
// checker, each with its edit distance from the word), SuggestionBase and SuggestionsComparer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DevExpress.XtraSpellChecker.Native;

namespace DevExpress.XtraSpellChecker.Parser
{
    public class SuggestionBase
    {
        internal SuggestionBase(string suggestion, int distance, int rank)
        {
            Suggestion = suggestion;
            Distance = distance;
            Rank = rank;
        }

        public string Suggestion { get; }
        public int Distance { get; }
        internal int Rank { get; }
    }

    public static class SuggestionsHelper
    {
        /// <summary>
        /// Asks each dictionary for suggestions within the time (milliseconds) and the distance, in the dictionaries'
        /// own order; a suggestion that stands twice is kept once.
        /// </summary>
        public static List<SuggestionBase> CalcSuggestions(string word, DictionaryHelper helper, int timeout, int maxDistance, CultureInfo culture)
        {
            var result = new List<SuggestionBase>();
            var seen = new HashSet<string>();
            foreach (var dictionary in helper.Dictionaries)
            {
                foreach (var suggestion in dictionary.Suggest(word, timeout, maxDistance))
                {
                    if (suggestion != word && seen.Add(suggestion))
                    {
                        result.Add(new SuggestionBase(suggestion, EditDistance.Calculate(word, suggestion, culture), result.Count));
                    }
                }
            }
            return result;
        }
    }

    /// <summary>Nearest first; at equal distance a suggestion that starts like the word, then the dictionary's order.</summary>
    public class SuggestionsComparer : IComparer<SuggestionBase>
    {
        private readonly string _word;

        public SuggestionsComparer(string word) { _word = word ?? string.Empty; }

        public int Compare(SuggestionBase x, SuggestionBase y)
        {
            var result = x.Distance.CompareTo(y.Distance);
            if (result == 0) result = StartsLikeWord(y).CompareTo(StartsLikeWord(x));
            return result != 0 ? result : x.Rank.CompareTo(y.Rank);
        }

        private bool StartsLikeWord(SuggestionBase suggestion) =>
            _word.Length > 0 && suggestion.Suggestion.Length > 0 && char.ToLowerInvariant(suggestion.Suggestion[0]) == char.ToLowerInvariant(_word[0]);
    }
}

namespace DevExpress.XtraSpellChecker.Native
{
    internal static class EditDistance
    {
        /// <summary>Edits (insert, delete, replace, swap of neighbours) between two words, letter case aside.</summary>
        public static int Calculate(string a, string b, CultureInfo culture)
        {
            a = a.ToLower(culture ?? CultureInfo.InvariantCulture);
            b = b.ToLower(culture ?? CultureInfo.InvariantCulture);
            var d = new int[a.Length + 1, b.Length + 1];
            for (var i = 0; i <= a.Length; i++) d[i, 0] = i;
            for (var j = 0; j <= b.Length; j++) d[0, j] = j;
            for (var i = 1; i <= a.Length; i++)
            {
                for (var j = 1; j <= b.Length; j++)
                {
                    var cost = a[i - 1] == b[j - 1] ? 0 : 1;
                    d[i, j] = Math.Min(Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1), d[i - 1, j - 1] + cost);
                    if (i > 1 && j > 1 && a[i - 1] == b[j - 2] && a[i - 2] == b[j - 1]) d[i, j] = Math.Min(d[i, j], d[i - 2, j - 2] + 1);
                }
            }
            return d[a.Length, b.Length];
        }
    }
}
