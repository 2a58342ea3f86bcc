/*
 * Converts between invisible formatting characters, such as spaces, tabs, line breaks and special
 * Unicode spaces, and visible marker glyphs so they can be shown in an editor. One static table
 * drives all methods. GetHiddenFormatting and GetNormal replace across a whole string in opposite
 * directions. GetOverlaySymbol looks up a single character, and GetHiddenFormattingForViewer also
 * reports where each marker landed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Soltenor.Utilities.Texts
{
	/// <summary>
	/// Start and Length are offsets in the string returned by GetHiddenFormattingForViewer, not in
	/// its input.
	/// </summary>
	public struct HiddenSymbolPosition
	{
		public readonly int Start;
		public readonly int Length;

		public HiddenSymbolPosition(int start, int length)
		{
			Start = start;
			Length = length;
		}
	}

	public static class HiddenFormattingSymbolsUtility
	{
		private static readonly Dictionary<string, string> _hiddenFormattingSymbols;

		public static char[] GetHiddenFormattingSymbols()
		{
			// Every key is a one-character string, so its first char is the whole key.
			return _hiddenFormattingSymbols.Keys.Select(x => x[0]).ToArray();
		}

		public static string GetHiddenFormatting(string value)
		{
			// value must not be null, since its Length is read. Each key and each marker is a
			// single UTF-16 char, so the string's length and indexes stay the same.
			var sb = new StringBuilder(value, value.Length);
			foreach (var pair in _hiddenFormattingSymbols)
			{
				sb.Replace(pair.Key, pair.Value);
			}

			return sb.ToString();
		}

		public static string GetOverlaySymbol(char originalChar)
		{
			var originalCharString = originalChar.ToString();
			string normalChar;
			// Returns null for characters without a marker.
			if (!_hiddenFormattingSymbols.TryGetValue(originalCharString, out normalChar))
			{
				return null;
			}

			return normalChar;
		}

		public static string GetHiddenFormattingForViewer(string value, out List<HiddenSymbolPosition> positions)
		{
			positions = new List<HiddenSymbolPosition>();

			if (string.IsNullOrEmpty(value))
			{
				return value;
			}

			var sb = new StringBuilder(value.Length + 10);

			for (int i = 0; i < value.Length; i++)
			{
				var sourceCharString = value[i].ToString();
				string replacedChar;
				// For 'a\tb\n' the output is 'a→b⮨' followed by a real line break, with positions
				// (1,1) and (3,1).
				if (_hiddenFormattingSymbols.TryGetValue(sourceCharString, out replacedChar))
				{
					var start = sb.Length;
					sb.Append(replacedChar);
					positions.Add(new HiddenSymbolPosition(start, replacedChar.Length));

					// when loaded to RichTextBox a new line CR-LF symbol is counted as being one caracter
					if (value[i] == '\n') sb.Append('\n');
				}
				else
				{
					sb.Append(value[i]);
				}
			}

			return sb.ToString();
		}

		public static string GetNormal(string value)
		{
			var sb = new StringBuilder(value, value.Length);
			foreach (var pair in _hiddenFormattingSymbols)
			{
				sb.Replace(pair.Value, pair.Key);
			}

			return sb.ToString();
		}

		static HiddenFormattingSymbolsUtility()
		{
			_hiddenFormattingSymbols = new Dictionary<string, string>
			                           {
				                           {" ", "⋅"},
				                           {"\u00A0", "⁰"},
				                           {"\u202F", "⁰"}, // Narrow No Break Unicode 202F

				                           {"\u2002", "▲"},
				                           {"\u2003", "▲"},

				                           {"\u2005", "|"}, //four-per-em 2005 http://www.fileformat.info/info/unicode/char/2005/index.htm

				                           {"\uFEFF", "⎅"},

				                           {"\u200C", "⧈"}, //zero-width-non-joiner - can be used to split one word into two to allow breack in the middle, but keeps formatting

				                           // only one-symbol strings, no loss of indexes
				                           {"\t", "→"},
				                           {"\r", "¶"},
				                           {"\n", "⮨"}
			                           };
		}
	}
}
