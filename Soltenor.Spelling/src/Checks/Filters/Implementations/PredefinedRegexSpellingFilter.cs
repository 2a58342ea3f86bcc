using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Soltenor.Spelling.Checks.Filters.Implementations
{
    /// <summary>
    /// Always applied: removes the words no dictionary can hold, matched by a fixed list of
    /// patterns (identifiers joined by underscores, Roman numerals written in capitals).
    /// </summary>
    internal class PredefinedRegexSpellingFilter : BaseSpellingFilter
    {
        private static readonly List<Regex> _regexes = new List<Regex>
        {
            new Regex(@"^\w*_\w*$", RegexOptions.Compiled),
            new Regex(@"^(?=[MDCLXVI])M*(?:C[MD]|D?C{0,3})(?:X[CL]|L?X{0,3})(?:I[XV]|V?I{0,3})$", RegexOptions.Compiled)
        };

        protected override List<string> GetFilteredWords(List<string> sourceWords, List<string> targetWords)
        {
            return targetWords.Where(w => _regexes.Any(r => r.IsMatch(w))).ToList();
        }
    }
}
