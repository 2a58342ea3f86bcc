using System.Collections.Concurrent;
using System.Text.RegularExpressions;

namespace Soltenor.Utilities.Regexes
{
    /// <summary>
    /// Process-wide cache of Regex instances shared across threads; entries are never evicted.
    /// </summary>
    public static class LazyRegex
    {
        private static readonly ConcurrentDictionary<string, Regex> _regexes = new ConcurrentDictionary<string, Regex>();

        public static Regex Get(string pattern, RegexOptions regexOptions = RegexOptions.Compiled)
        {
            return GetRegex(pattern, regexOptions);
        }

        private static Regex GetRegex(string pattern, RegexOptions regexOptions)
        {
            // The key is the options and the pattern themselves, so different patterns never share
            // an entry.
            var key = (int)regexOptions + ":" + pattern;

            // Under a race the factory may run more than once, but only one Regex is stored and
            // returned.
            return _regexes.GetOrAdd(key, x =>
            {
                return new Regex(pattern, regexOptions);
            });
        }
    }
}
