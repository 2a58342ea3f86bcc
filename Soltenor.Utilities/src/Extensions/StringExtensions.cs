/*
 * Extension helpers that normalize and classify strings and chars, and convert between relative
 * and absolute paths. Space handling for the fixed code point lists is done by hand over a char
 * array. Minus, tilde, multiplication sign and general space removal delegate to patterns in
 * RegexUtils.Characters. Null handling differs between methods: some map null to empty, Truncate
 * returns it as is, and others throw.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Pri.LongPath;
using Soltenor.Utilities.Regexes;
using Soltenor.Utilities.Texts;

namespace Soltenor.Utilities.Extensions
{
    /// <summary>
    /// String extensions.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// The normalized spaces.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <returns>
        /// The string.
        /// </returns>
        public static string NormalizedSpaces(this string value)
        {
            // Null and empty both return empty, so null never passes through.
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            // The Unicode space symbols are:
            // 0020 - SPACE
            // 00A0 - NO-BREAK SPACE
            // 1680 - OGHAM SPACE MARK
            // 2000 - EN QUAD
            // 2001 - EM QUAD
            // 2002 - EN SPACE
            // 2003 - EM SPACE
            // 2004 - THREE-PER-EM SPACE
            // 2005 - FOUR-PER-EM SPACE
            // 2006 - SIX-PER-EM SPACE
            // 2007 - FIGURE SPACE
            // 2008 - PUNCTUATION SPACE
            // 2009 - THIN SPACE
            // 200A - HAIR SPACE
            // 202F - NARROW NO-BREAK SPACE
            // 205F - MEDIUM MATHEMATICAL SPACE
            // 3000 - IDEOGRAPHIC SPACE
            // Some of them are considered to be spaces, in Regex \s
            // but we want all of them to be replaced
            var length = value.Length;
            // Works on a copy and replaces characters one for one, so the result has the input's
            // length and indices still line up.
            var i = 0;
            var underlyingArray = value.ToCharArray();
            while (i < length)
            {
                if (char.IsLetterOrDigit(underlyingArray[i]))
                {
                    i++;
                    continue;
                }

                // Characters not listed here, such as tabs and line breaks, are left as they are.
                switch (underlyingArray[i])
                {
                    case ' ':
                    case '\u00A0':
                    case '\u1680':
                    case '\u2000':
                    case '\u2001':
                    case '\u2002':
                    case '\u2003':
                    case '\u2004':
                    case '\u2005':
                    case '\u2006':
                    case '\u2007':
                    case '\u2008':
                    case '\u2009':
                    case '\u200A':
                    case '\u202F':
                    case '\u205F':
                    case '\u3000':
                        underlyingArray[i] = ' ';
                        break;
                }

                i++;
            }

            return new string(underlyingArray);
        }

        public static string RemoveSpaces(this string value)
        {
            // Null becomes empty, and whatever the Spaces pattern matches is deleted.
            return RegexUtils.Characters.Spaces.Replace(value ?? string.Empty, string.Empty);
        }

        /// <summary>
        /// Collapses each run of the six listed space characters to the run's first character,
        /// keeping its kind: a, space, no-break space, b gives a, space, b. Any other character
        /// ends a run, and null throws.
        /// </summary>
        public static string RemoveMultipleSpaces(this string value)
        {
            var srcLength = value.Length;
            var dstLen = 0;
            var i = 0;
            // Compacts in place: dstLen never passes i, so a write never overtakes a character
            // still to be read.
            var src = value.ToCharArray();
            var hadSpace = false;

            while (i < srcLength)
            {
                var ch = src[i];
                switch (ch)
                {
                    case ' ':
                    case '\u00A0':
                    case '\u2002':
                    case '\u2003':
                    case '\u2007':
                    case '\u2009':
                        // White spaces, based on regexp \s http://msdn.microsoft.com/en-us/library/20bw873z(v=vs.110).aspx
                        // They are: 0x0009, 0x000A, 0x000B, 0x000C, 0x000D, 0x0020, 0x0085, 0x00A0, 0x1680, 0x2000 - 0x200A, 0x2028, 0x2029, 0x202F, 0x3000
                        // Without \u3000 - visible for Japanese

                        // In this application only important ones (visible) are 20, A0, 2002, 2003, 2007, 2009

                        if (!hadSpace)
                        {
                            // Normal behavior: write to the destination array & move destination pointer
                            // and keep a flag that we had a space
                            src[dstLen++] = ch;
                            hadSpace = true;
                        }

                        break;

                    default:
                        hadSpace = false;
                        src[dstLen++] = ch;
                        break;
                }

                i++;
            }

            // Only the first dstLen characters are the result; the rest of the array is leftover.
            return new string(src, 0, dstLen);
        }

        [ExcludeFromCodeCoverage]
        public static string ToPluralize(this string value)
        {
            return PluralizerUtility.Pluralize(value);
        }

        [ExcludeFromCodeCoverage]
        public static string ToSingularize(this string value)
        {
            return PluralizerUtility.Singularize(value);
        }

        /// <summary>
        /// True when every char is upper case, so digits or spaces make it false and an empty
        /// string gives true. For example, ABC gives true and AB1 gives false; null throws.
        /// </summary>
        public static bool IsCaps(this string value)
        {
            return value.All(char.IsUpper);
        }

        /// <summary>
        /// True only for all-letter strings of two or more chars that contain both cases and are
        /// not a capitalized word. For example, iPhone is true, while Hello, HELLO and hello are
        /// false.
        /// </summary>
        public static bool IsMixedCase(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            if (value.Length <= 1)
            {
                return false;
            }

            int numberOfLetters = value.Count(char.IsLetter);
            if (numberOfLetters != value.Length)
            {
                // Contains non-letters
                return false;
            }

            // Special case for the word like "Hello"
            if (char.IsUpper(value[0]))
            {
                // With the first letter upper and every char a letter, this count means all the
                // other chars are lower, which is the capitalized-word form.
                if (value.Count(char.IsLower) == (value.Length - 1))
                {
                    return false;
                }
            }

            // Check at least one capital and one lower
            return value.Any(char.IsUpper) && value.Any(char.IsLower);
        }

        /// <summary>
        /// True only for the line, paragraph and space separator categories; tab and newline are
        /// control characters and give false.
        /// </summary>
        public static bool IsSeparator(this char symbol)
        {
            var uc = char.GetUnicodeCategory(symbol);
            switch (uc)
            {
                case UnicodeCategory.LineSeparator:
                case UnicodeCategory.ParagraphSeparator:
                case UnicodeCategory.SpaceSeparator:
                    return true;
            }

            return false;
        }

        public static bool IsValidRegexPattern(this string value)
        {
            try
            {
                // The Regex is built with default options only. Any exception, including the one
                // for a null pattern, gives false.
                new Regex(value);
                return true;
            }
            catch
            {
                // left empty in purpose
            }

            return false;
        }

        /// <summary>
        /// Only ASCII letters count; accented letters and letters of other scripts give false.
        /// </summary>
        public static bool IsLatinLetter(this char c)
        {
            return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z');
        }

        /// <summary>
        /// Checks run in order and the first match returns true. ignoredChars is consulted last, so
        /// it matters only for chars such as accented or non-Latin letters, and a null list is
        /// dereferenced only then.
        /// </summary>
        public static bool IsCommonChar(this char c, List<char> ignoredChars)
        {
            var unicodeCategory = char.GetUnicodeCategory(c);
            if (unicodeCategory == UnicodeCategory.Format || unicodeCategory == UnicodeCategory.Control || unicodeCategory == UnicodeCategory.MathSymbol)
            {
                return true;
            }

            if (char.IsPunctuation(c))
            {
                return true;
            }

            if (char.IsWhiteSpace(c))
            {
                return true;
            }

            // char.IsSeparator here binds to the static System.Char method, not the extension
            // above, though both test the same three categories.
            if (char.IsSeparator(c))
            {
                return true;
            }

            // char.IsDigit accepts decimal digits of any script, not just 0 to 9.
            if (char.IsDigit(c))
            {
                return true;
            }

            if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'))
            {
                return true;
            }

            if (ignoredChars.Contains(c))
            {
                return true;
            }

            return false;
        }

        public static string NormalizedMinusSigns(this string value)
        {
            return RegexUtils.Characters.MinusSigns.Replace(value ?? string.Empty, "-");
        }

        public static string NormalizedTildeSigns(this string value)
        {
            return RegexUtils.Characters.TildeSigns.Replace(value ?? string.Empty, "~");
        }

        public static string NormalizedMathMultiplicationSigns(this string value)
        {
            // The replacement is U+00D7, the multiplication sign, not the letter x.
            return RegexUtils.Characters.MathMultiplicationSigns.Replace(value ?? string.Empty, "×");
        }

        /// <summary>
        /// Upper-cases only the first UTF-16 char, using the current culture; for example, hELLO
        /// gives HELLO.
        /// </summary>
        public static string UppercaseFirstLetter(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            char[] chars = value.ToCharArray();
            chars[0] = char.ToUpper(chars[0]);
            return new string(chars);
        }

        /// <summary>
        /// Null and empty are returned unchanged, so null stays null. A negative maxLength on a
        /// non-empty value makes Substring throw.
        /// </summary>
        public static string Truncate(this string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            return value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }

        /// <summary>
        /// The Uri is resolved against the directory of fromPath: from C:\a\b\file.txt to
        /// C:\a\c\d.txt gives ..\c\d.txt. A fromPath of C:\a\b with no trailing separator is
        /// treated as a file in C:\a. Escapes such as %20 are decoded back.
        /// </summary>
        public static string MakeRelativePath(this string fromPath, string toPath)
        {
            var fromPathUri = CreateUriFromPath(fromPath);
            var toPathUri = CreateUriFromPath(toPath);
            if (fromPathUri == null || toPathUri == null)
            {
                // Paths that can't be parsed as absolute Uris, such as relative ones, return
                // toPath unchanged.
                return toPath;
            }

            if (fromPathUri.Scheme != toPathUri.Scheme)
            {
                return toPath; // path can't be made relative.
            }

            var relativeUri = fromPathUri.MakeRelativeUri(toPathUri);
            var relativePath = Uri.UnescapeDataString(relativeUri.ToString());

            if (toPathUri.Scheme.Equals("file", StringComparison.InvariantCultureIgnoreCase))
            {
                // Only file Uris have their forward slashes turned back into the platform
                // separator.
                relativePath = relativePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            }

            return relativePath;
        }

        /// <summary>
        /// Resolves toPath against the directory of fromPath: C:\a\b\file.txt and ..\c\d.txt give
        /// C:\a\c\d.txt.
        /// </summary>
        public static string MakeAbsolutePath(this string fromPath, string toPath)
        {
            var fullFilePath = Path.Combine(Path.GetDirectoryName(fromPath), toPath);
            return Path.GetFullPath(fullFilePath);
        }

        /// <summary>
        /// The first try strips leading backslashes and question marks, so a \\?\C:\x long-path
        /// prefix parses as C:\x. That also turns a UNC \\server\share into a relative string that
        /// fails, so the second try parses the path as given. If both fail, the result is null.
        /// </summary>
        private static Uri CreateUriFromPath(string path)
        {
            try
            {
                return new Uri(path.TrimStart('\\', '?'));
            }
            catch
            {
                // left empty in purpose
            }

            try
            {
                return new Uri(path);
            }
            catch
            {
                // left empty in purpose
            }

            return null;
        }
    }
}
