using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Soltenor.Utilities.Regexes
{
    /// <summary>
    /// The shared patterns, grouped by what they look for. Fixed patterns are built once; the Get*
    /// methods build a pattern from their arguments and take the regex from <see cref="LazyRegex"/>.
    /// </summary>
    public static class RegexUtils
    {
        private const RegexOptions Options = RegexOptions.Compiled | RegexOptions.CultureInvariant;
        private const string Nothing = "(?!)";

        private static Regex Create(string pattern, RegexOptions options = RegexOptions.None) => new Regex(pattern, options | Options);

        private static Regex Get(string pattern, RegexOptions options = RegexOptions.None) => LazyRegex.Get(pattern, options | Options);

        /// <summary>
        /// The characters as the body of a character class, each escaped.
        /// </summary>
        private static string ClassBody(IEnumerable<char> characters)
        {
            var sb = new StringBuilder();
            foreach (var c in characters.Distinct())
            {
                if (c == '\\' || c == ']' || c == '[' || c == '^' || c == '-')
                    sb.Append('\\');
                sb.Append(c);
            }
            return sb.ToString();
        }

        private static string CharClass(IEnumerable<char> characters)
        {
            var body = ClassBody(characters.Where(c => !char.IsWhiteSpace(c)));
            return body.Length == 0 ? Nothing : "[" + body + "]";
        }

        private static string Alternation(IEnumerable<string> values)
        {
            var items = values.Where(v => !string.IsNullOrEmpty(v)).Distinct().OrderByDescending(v => v.Length).Select(Regex.Escape).ToList();
            return items.Count == 0 ? Nothing : "(?:" + string.Join("|", items) + ")";
        }

        public static class Characters
        {
            public static readonly Regex Spaces = Create(@"[\s\u200B\uFEFF]+");
            /// <summary>
            /// A run of whitespace, also when written escaped ("\ \ ") inside a pattern.
            /// </summary>
            public static readonly Regex MultipleSpaces = Create(@"\s(?:\\?\s)+");
            public static readonly Regex MinusSigns = Create(@"[-\u2010-\u2013\u2212\uFE63\uFF0D]");
            public static readonly Regex TildeSigns = Create(@"[\u02DC\u2053\u223C\u301C\uFF5E]");
            public static readonly Regex MathMultiplicationSigns = Create(@"[\u2715\u2716\u2A09\u2A2F]");
            public static readonly Regex PunctuationsOrSpaces = Create(@"[\p{P}\s\u200B\uFEFF]+");
            public static readonly Regex Corrupted = Create(@"[\uFFFD\u0000-\u0008\u000B\u000C\u000E-\u001F]");
            public static readonly Regex QuotationMarkRegex = Create(@"[""'\u00AB\u00BB\u2018-\u201F\u2039\u203A\u300C-\u300F\u301D-\u301F\uFF02]");
            public static readonly Regex InitialQuotesRegex = Create(@"[\u00AB\u2018\u201A\u201B\u201C\u201E\u201F\u2039\u300C\u300E\u301D]");
            public static readonly Regex FinalQuotesRegex = Create(@"[\u00BB\u2019\u201D\u203A\u300D\u300F\u301E\u301F]");
            /// <summary>
            /// An inch mark right after a number ("5""", "5 ″"): the mark alone.
            /// </summary>
            public static readonly Regex Inches = Create(@"(?<=\d\s?)[""\u201D\u2033]");
            /// <summary>
            /// Whitespace before an angle degree sign (one not followed by a scale letter), with the sign.
            /// </summary>
            public static readonly Regex AngularDegreeSign = Create(@"(?<=\d)\s+\u00B0(?!\s*[CFK\u0421](?!\p{L}))");
            /// <summary>
            /// A degree sign and its scale letter with whitespace between them.
            /// </summary>
            public static readonly Regex InvalidSpaceBeforeThermalSymbol = Create(@"\u00B0\s+[CFK\u0421](?!\p{L})");
            /// <summary>
            /// Celsius written with the Cyrillic letter С.
            /// </summary>
            public static readonly Regex NotLatinCelsiusThermalSymbol = Create(@"\u00B0\s*\u0421(?!\p{L})");

            public static Regex AnyCharacterFromRange(string characters) => Get(CharClass(characters ?? string.Empty));

            /// <summary>
            /// Any one of the characters; <paramref name="escape"/> escapes them for the class (needed
            /// for brackets and other class syntax).
            /// </summary>
            public static Regex GetPossibleCharactersRegex(IEnumerable<char> characters, bool escape)
            {
                var list = characters.ToList();
                if (list.Count == 0)
                    return Get(Nothing);
                return Get("[" + (escape ? ClassBody(list) : new string(list.Distinct().ToArray())) + "]");
            }

            /// <summary>
            /// A Fahrenheit value in brackets, e.g. "(68 °F)" or "(-4,5°F)".
            /// </summary>
            public static Regex GetFahrenheitInBrackets(string decimalSign) =>
                Get(@"\(\s*[-\u2212]?\d+(?:" + Regex.Escape(decimalSign ?? ".") + @"\d+)?\s*\u00B0?\s*F\s*\)");

            /// <summary>
            /// Degree-like signs misused: a masculine ordinal, ring or superscript zero after a number,
            /// or a degree sign after a letter; the culture's number sign (<paramref name="exclusions"/>) is allowed.
            /// </summary>
            public static Regex GetIncorrectUsingDegreeSignRegex(string exclusions)
            {
                var excluded = (exclusions ?? string.Empty).Split(new[] { ' ', ';', ',' }, global::System.StringSplitOptions.RemoveEmptyEntries);
                var notExcluded = excluded.Length == 0 ? string.Empty : "(?<!" + Alternation(excluded) + ")";
                return Get(@"(?:(?<=\d\s?)[\u00BA\u02DA\u2070]|(?<=\p{L})\u00B0)" + notExcluded);
            }

            /// <summary>
            /// A thermal degree sign with its scale letter whose spacing after the number breaks the
            /// rule: with <paramref name="requiredSpace"/> any spacing but one no-break space, else any spacing.
            /// </summary>
            public static Regex GetThermalDegreeSignRegex(bool requiredSpace) =>
                Get(requiredSpace
                    ? @"(?<=\d)(?!\u00A0\u00B0)\s*\u00B0[CFK\u0421](?!\p{L})"
                    : @"(?<=\d)\s+\u00B0[CFK\u0421](?!\p{L})");
        }

        public static class Text
        {
            public static readonly Regex QuotedTextRegex = Create(@"^\s*[""'\u2018-\u201F\u00AB\u00BB\u2039\u203A]+(.*?)[""'\u2018-\u201F\u00AB\u00BB\u2039\u203A]+\s*$", RegexOptions.Singleline);
            public static readonly Regex WordSeparatorRegex = Create(@"\s+|[^\w\s'\u2019-]|(?<!\w)['\u2019-]|['\u2019-](?!\w)");
            public static readonly Regex WordWithApostropheRegex = Create(@"\w+(?:['\u2019]\w+)*");
            public static readonly Regex AnyWordCharacter = Create(@"\p{L}");
            public static readonly Regex AnyWordOrDigitCharacter = Create(@"[\p{L}\p{N}]");
            public static readonly Regex CyrillicInLatinText = Create(@"(?<!\p{L})(?=\p{L}*\p{IsCyrillic})(?=\p{L}*[A-Za-z\u00C0-\u024F])\p{L}+");
            public static readonly Regex StartTextSpaces = Create(@"\A\s+");
            public static readonly Regex EndTextSpaces = Create(@"\s+\z");
            /// <summary>
            /// The first letter of the text, when no digit comes before it.
            /// </summary>
            public static readonly Regex FirstLetter = Create(@"(?<=\A[^\p{L}\p{N}]*)\p{L}");
            /// <summary>
            /// A letter of a script without letter case.
            /// </summary>
            public static readonly Regex NonCapitalizingLetter = Create(@"[\p{Lo}\p{Lm}]");
            /// <summary>
            /// A lower-case letter followed by an upper-case one, each captured.
            /// </summary>
            public static readonly Regex LowerUpperCaseAdjacent = Create(@"(\p{Ll})(\p{Lu})");
            /// <summary>
            /// A word written in mixed case such as "iPhone" or "camelCase".
            /// </summary>
            public static readonly Regex PossibleNaming = Create(@"(?<!\p{L})\p{L}*\p{Ll}\p{Lu}\p{L}*");
            public static readonly Regex MultiplePunctuation = Create(@"[.,;:!?\u2026]{2,}");
            public static readonly Regex MultipleSpacing = Create(@"[^\S\r\n]{2,}");
            public static readonly Regex RepeatedWords = Create(@"(?<!\p{L})(\p{L}+)(?:\s+\1)+(?!\p{L})", RegexOptions.IgnoreCase);
            public static readonly Regex Spacing = Create(@"\s+");

            /// <summary>
            /// The word as a whole word (not inside a longer word); <paramref name="ignoreCase"/> matches
            /// any letter case; <paramref name="anySpaces"/> lets each space in it match any run of whitespace.
            /// </summary>
            public static Regex GetWholeWordRegex(string word, bool ignoreCase = false, bool anySpaces = false)
            {
                var pattern = Regex.Escape(word);
                if (anySpaces)
                    pattern = Regex.Replace(pattern, @"(?:\\\s|\s)+", @"\s+");
                return Get(@"(?<!\w)" + pattern + @"(?!\w)", ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None);
            }

            /// <summary>
            /// The text where a word starts (an abbreviation such as "e.g.").
            /// </summary>
            public static Regex GetStartWordRegex(string word) => Get(@"(?<!\w)" + Regex.Escape(word));

            /// <summary>
            /// The text not inside a longer run of letters (digits may touch it, as in "5kg").
            /// </summary>
            public static Regex GetWordPortionRegex(string word) => Get(@"(?<!\p{L})" + Regex.Escape(word) + @"(?!\p{L})");

            /// <summary>
            /// The punctuation run at the end of the text; trailing whitespace and the ignored
            /// characters after it are skipped.
            /// </summary>
            public static Regex GetEndPunctuation(char[] ignoredCharacters)
            {
                var ignored = ClassBody(ignoredCharacters ?? new char[0]);
                var punctuation = ignored.Length == 0 ? @"\p{P}" : @"[\p{P}-[" + ignored + "]]";
                return Get(punctuation + @"+(?=[\s" + ignored + @"]*\z)");
            }

            /// <summary>
            /// A run of sentence separators followed by whitespace or the end of the text.
            /// </summary>
            public static Regex GetSentencesSeparatorsRegex(string separators) =>
                Get(CharClass((separators ?? string.Empty).Where(c => c != '\0')) + @"+(?=\s|\z)");

            /// <summary>
            /// Any of the items of a user list (split by <paramref name="delimiterPattern"/>), as whole words.
            /// </summary>
            public static Regex GetSplittingDelimitedInputStringRegex(string input, string delimiterPattern)
            {
                var items = Regex.Split(input ?? string.Empty, delimiterPattern);
                return Get(@"(?<![\w])" + Alternation(items) + @"(?![\w])");
            }
        }

        public static class Tags
        {
            public static readonly Regex AllTagsRegex = Create(@"</?[A-Za-z_][\w:.-]*(?:\s[^<>]*?)?/?>");
            /// <summary>
            /// The tag's name, e.g. "g" in "&lt;g id='1'&gt;".
            /// </summary>
            public static readonly Regex ShortTagTextRegex = Create(@"(?<=^</?)[A-Za-z_][\w:.-]*");
            public static readonly Regex Entity = Create(@"&(?:#[0-9]+|#x[0-9A-Fa-f]+|[A-Za-z][A-Za-z0-9]*);");

            /// <summary>
            /// The word wrapped alone in a tag pair; group 1 is the tag name.
            /// </summary>
            public static Regex GetWordWrapInTagsRegex(string word) =>
                Get(@"<([A-Za-z_][\w:.-]*)(?:\s[^<>]*)?>\s*" + Regex.Escape(word) + @"\s*</\1\s*>", RegexOptions.IgnoreCase);
        }

        public static class Numbers
        {
            private const string Digits = @"\d+(?:[.,]\d+)*";

            public static readonly Regex FuzzyRealNumber = Create(@"(?<![\d.,])[-\u2212\u2013]?(?:\d{1,3}(?:[\u00A0\u202F\u2009 .,'\u2019]\d{3})+(?:[.,]\d+)?|\d+(?:[.,]\d+)?)(?!\d)");
            /// <summary>
            /// A word where digits and letters touch, such as "5kg" or "ab12".
            /// </summary>
            public static readonly Regex NumberWithText = Create(@"(?<!\w)(?=\w*\d)(?=\w*\p{L})\w+(?!\w)");
            public static readonly Regex TextBeforeNumber = Create(@"(\p{L})(\d)");
            public static readonly Regex NumberBeforeText = Create(@"(\d)(\p{L})");
            public static readonly Regex MathExpression = Create(@"^(?=.*\d)[\s\d.,+\-\u2212*/\u00D7\u00F7=%^()<>\u2264\u2265\u00B1]+$");
            /// <summary>
            /// Numbers with two or more dots, such as versions or addresses ("1.2.3", "10.0.0.1").
            /// </summary>
            public static readonly Regex MultipleDotsNumbers = Create(@"(?<![\d.])\d+(?:\.\d+){2,}(?![\d])");
            public static readonly Regex ImperialsInBrackets = Create(@"\(\s*" + Digits + @"(?:\s*[-\u2013]\s*" + Digits + @")?\s*(?:in|inch(?:es)?|ft|feet|foot|yd|yards?|mi|miles?|oz|lbs?|pounds?|gal|mph|""|\u2033|')\.?\s*\)", RegexOptions.IgnoreCase);
            public static readonly Regex ServicePackVersion = Create(@"(?<!\w)SP\s?\d+(?!\w)", RegexOptions.IgnoreCase);
            public static readonly Regex Dimension = Create(Digits + @"(?:\s*[xX\u00D7*]\s*" + Digits + ")+");

            /// <summary>
            /// A number written with the given separators (whitespace group separators take any space).
            /// </summary>
            public static string GetRealNumberPattern(string decimalSign, string groupSeparator)
            {
                var group = string.IsNullOrWhiteSpace(groupSeparator) ? @"[ \u00A0\u202F\u2009]" : Regex.Escape(groupSeparator);
                var decimalPart = string.IsNullOrEmpty(decimalSign) ? string.Empty : "(?:" + Regex.Escape(decimalSign) + @"\d+)?";
                return @"(?<!\d)[-\u2212\u2013]?(?:\d{1,3}(?:" + group + @"\d{3})+|\d+)" + decimalPart + @"(?!\d)";
            }

            /// <summary>
            /// The range sign between two numbers, with the spaces around it.
            /// </summary>
            public static Regex GetNumberRangeRegex(IEnumerable<char> rangeCharacters) =>
                Get(@"(?<=\d)\s*" + CharClass(rangeCharacters) + @"\s*(?=\d)");

            /// <summary>
            /// The number sign before a number, with the space after it when <paramref name="withSpace"/>
            /// (else written right against the number).
            /// </summary>
            public static Regex GetNumberSignRegex(string sign, bool withSpace) =>
                Get(@"(?<![\p{L}\d])" + Regex.Escape(sign ?? string.Empty) + (withSpace ? @"[ \u00A0\u202F]+" : string.Empty) + @"(?=\d)");

            /// <summary>
            /// Any of the signs used before a number (the sign alone).
            /// </summary>
            public static Regex GetPossibleNumberSignsRegex(IEnumerable<string> signs) =>
                Get(@"(?<![\p{L}\d])" + Alternation(signs) + @"(?=[ \u00A0\u202F]?\d)");

            /// <summary>
            /// Numbers that are not plain quantities: dates, times, phone numbers, versions.
            /// </summary>
            public static IEnumerable<Regex> GetNumbersExclusionRegexes()
            {
                return new[] { Dates.ShortDate, Dates.Time, Phones.MobilePhoneNumber, Phones.FaxNumber, ServicePackVersion, MultipleDotsNumbers };
            }
        }

        public static class Dates
        {
            public static readonly Regex ShortDate = Create(@"(?<![\d.])\d{1,4}([./-])\d{1,2}\1\d{1,4}(?![\d])");
            public static readonly Regex Time = Create(@"(?<!\d)\d{1,2}:\d{2}(?::\d{2})?(?!\d)");
        }

        public static class Phones
        {
            public static readonly Regex MobilePhoneNumber = Create(@"(?<![\w+])(?:\+\d{1,3}[ .-]?)?(?:\(\d{1,4}\)[ .-]?)?\d{2,4}(?:[ .-]\d{2,4}){2,}(?!\d)");
            public static readonly Regex FaxNumber = Create(@"(?<!\w)fax\s*[:.]?\s*\+?[\d(][\d ().-]{4,}\d", RegexOptions.IgnoreCase);
        }

        public static class Spaces
        {
            private const string NoBreak = @"\u00A0\u202F";

            /// <summary>
            /// A character that needs a space before it, written without one (not one between two
            /// digits, as in "3:30").
            /// </summary>
            public static Regex GetNoSpaceBefore(string characters)
            {
                return Get(@"(?<=[^\s" + Body(characters) + "])" + CharClass(characters) + BetweenDigits);
            }

            private const string BetweenDigits = @"(?<!\d.(?=\d))";

            /// <summary>
            /// A character that needs a space after it, written without one (a digit may follow
            /// one written after a digit, as in "3:30").
            /// </summary>
            public static Regex GetNoSpaceAfter(string characters)
            {
                var set = CharClass(characters);
                var body = Body(characters);
                return Get(@"(?<!\d)" + set + @"(?=[^\s" + body + @"])|(?<=\d)" + set + @"(?=[^\s\d" + body + "])");
            }

            /// <summary>
            /// A character that takes no space before it, with the whitespace before it; a character
            /// that begins <paramref name="exclusion"/> (e.g. the number sign) is let be.
            /// </summary>
            public static Regex GetSpaceBefore(string characters, string exclusion)
            {
                var notExcluded = string.IsNullOrWhiteSpace(exclusion) ? string.Empty : "(?!" + Regex.Escape(exclusion.Trim()) + ")";
                return Get(@"\s+" + notExcluded + CharClass(characters));
            }

            /// <summary>
            /// A character that takes no space after it, with the whitespace after it; one whose text
            /// before it ends with a match of <paramref name="exclusionPattern"/> is let be.
            /// </summary>
            public static Regex GetSpaceAfter(string characters, string exclusionPattern)
            {
                var notExcluded = string.IsNullOrEmpty(exclusionPattern) ? string.Empty : "(?<!" + exclusionPattern + ")";
                return Get(notExcluded + CharClass(characters) + @"\s+", RegexOptions.IgnoreCase);
            }

            /// <summary>
            /// A character that needs a no-break space before it, with the ordinary whitespace before it.
            /// </summary>
            public static Regex GetNoHardSpaceBefore(string characters) =>
                Get(@"(?<=[^\s" + NoBreak + Body(characters) + @"])[^\S" + NoBreak + "]*" + CharClass(characters) + BetweenDigits);

            /// <summary>
            /// A character that needs a no-break space after it, with the ordinary whitespace after it.
            /// </summary>
            public static Regex GetNoHardSpaceAfter(string characters) =>
                Get(CharClass(characters) + @"[^\S" + NoBreak + @"]*(?=[^\s" + NoBreak + Body(characters) + "])");

            private static string Body(string characters) => ClassBody((characters ?? string.Empty).Where(c => !char.IsWhiteSpace(c)));
        }

        public static class Urls
        {
            public static readonly Regex Web = Create(@"(?<![\w@])(?:(?:https?|ftp)://|www\.)[^\s<>""]*[^\s<>"".,;:!?)\]'\u2019]", RegexOptions.IgnoreCase);
            public static readonly Regex Email = Create(@"(?<![\w.+-])[\w.+-]+@[\w-]+(?:\.[\w-]+)+");
            /// <summary>
            /// A Transifex project address (transifex.com/organization/project/...); group 1 is the
            /// project slug, the id the provider's requests carry.
            /// </summary>
            public static readonly Regex TransifexProjectUrl = Create(@"^\s*(?:https?://)?(?:www\.|app\.)?transifex\.com/[^/\s?#]+/([^/\s?#]+)", RegexOptions.IgnoreCase);

            public static IEnumerable<Regex> GetAll()
            {
                return new[] { Web, Email };
            }
        }
    }
}
