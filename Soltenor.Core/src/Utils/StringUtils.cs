/*
 * String helpers for collapsing line breaks and checking for a substring at a fixed position.
 */
using System;
using System.Text.RegularExpressions;

namespace Soltenor.Core.Utils
{
	public static class StringUtils
	{
		public static readonly Regex MultipleNewLines = new Regex(@"[\r\n]+", RegexOptions.Compiled);

		/// <summary>
		/// Each run of \r and \n becomes one separator, so "a\r\n\r\nb" gives "a b".
		/// </summary>
		public static string ReplaceConsequentNewLines(string s, string space = " ")
		{
			return MultipleNewLines.Replace(s, space);
		}

		public static bool HasSubstring(string text, int startPos, string subString, StringComparison comparison = StringComparison.Ordinal)
		{
			if (subString.Length == 0) return false;
			if (startPos + subString.Length > text.Length) return false;
			if (!text.Substring(startPos, subString.Length).Equals(subString, comparison)) return false;
			// If the substring ends in a letter or digit, the next text character must not be one,
			// so "form" at 0 matches in "form." but not in "format".
			if (!Char.IsLetterOrDigit(subString[subString.Length - 1])) return true;
			if (startPos + subString.Length == text.Length) return true;
			return !Char.IsLetterOrDigit(text[startPos + subString.Length]);
		}
	}
}
