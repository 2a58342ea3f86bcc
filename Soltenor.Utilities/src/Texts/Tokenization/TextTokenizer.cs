/*
 * Splits text into tokens with regular expressions from RegexUtils.Text. TokenizeWords keeps words
 * and separators in order, while Tokenize returns only the word matches.
 */
using System.Collections.Generic;
using System.Linq;
using static Soltenor.Utilities.Regexes.RegexUtils;

namespace Soltenor.Utilities.Texts.Tokenization
{
	public static class TextTokenizer
	{
		public static List<string> TokenizeWords(string text)
		{
			var tokens = new List<string>();

			if (string.IsNullOrEmpty(text))
			{
				return tokens;
			}

			// When the quoted-text pattern matches, only its first captured group is tokenized.
			if (Text.QuotedTextRegex.IsMatch(text))
			{
				text = Text.QuotedTextRegex.Match(text).Groups[1].Value;
			}

			int start = 0;

			// Each separator match adds the text before it and then the separator itself. If the
			// separator matched the space in 'a b', the tokens would be 'a', ' ', 'b', and the
			// empty pieces are dropped afterwards.
			for (var m = Text.WordSeparatorRegex.Match(text); m.Success; m = m.NextMatch())
			{
				tokens.Add(text.Substring(start, m.Index - start));
				tokens.Add(m.Value);
				start = m.Index + m.Length;
			}

			tokens.Add(text.Substring(start));

			// remove empty tokens
			return tokens.Where(y => !string.IsNullOrEmpty(y)).ToList();
		}

		///<summary>
		/// Adjustment: Source final text parsing correction: [un]balanced quotes & length of final source text is not updated
		/// </summary>
		public static List<string> Tokenize(string text)
		{ 
			return Text.WordWithApostropheRegex.Matches(text).OfType<global::System.Text.RegularExpressions.Match>().Select(m => m.Value).ToList();
		}
	}
}
