/*
 * Builds display names for hidden characters from the localized character name plus the code point
 * in four-digit hex, for example a tab gives its name followed by "(U+0009)", and caches the
 * result per character.
 */
using System.Collections.Generic;
using Soltenor.Utilities.Texts;

namespace Soltenor.Presentation.CustomControls.UiBuilders
{
    public static class HiddenFormattingNamesHelper
    {
        private static readonly Dictionary<char, string> _cache = new Dictionary<char, string>();

        private const int MaxCacheSize = 1000; // Adjustable limit

        public static string GetHiddenSymbolName(char symbol)
        {
            // Return cached value if available
            if (_cache.TryGetValue(symbol, out var cachedName))
            {
                return cachedName;
            }

            // Clear cache if max size is reached
            if (_cache.Count >= MaxCacheSize)
            {
                _cache.Clear();
            }

            var charName = UnicodeUtility.GetLocalizedCharName(symbol);
            var combinedName = $"{charName} (U+{(uint)symbol:X4})";

            _cache.Add(symbol, combinedName);

            return combinedName;
        }
    }

}
