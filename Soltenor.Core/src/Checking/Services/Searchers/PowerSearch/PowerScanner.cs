/*
 * Splits a power-search pattern into lexemes, one per call to TryGetNextLexeme. Each call advances
 * a shared index and stops when the pattern ends. Runs of whitespace become And, or Or when the
 * word "or" stands between them. Parentheses group, and a leading '-' negates. Everything else is
 * a quoted or unquoted term.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Soltenor.Core.Checking.Services.Searchers.PowerSearch
{
	internal static class PowerScanner
	{
		/// <summary>
		/// A doubled quote is swapped for this placeholder before scanning, so it cannot close a
		/// quoted term. GetUnescapedChar turns it back into a quote. For example, "say ""hi"""
		/// scans as the term say "hi".
		/// </summary>
		private const string QuoteString = "\uFDD0";
		private const char QuoteCharacter = '\uFDD0';

		public static IEnumerable<PowerLexeme> Scan(string pattern)
		{
			var index = 0;
			var unescapedPattern = pattern.Replace("\"\"", QuoteString);
			PowerLexeme lexeme;
			while (TryGetNextLexeme(unescapedPattern, ref index, out lexeme))
			{
				yield return lexeme;
			}
		}

		private static bool TryGetNextLexeme(string pattern, ref int index, out PowerLexeme lexeme)
		{
			lexeme = PowerLexeme.Unknwown;

			if (index >= pattern.Length)
			{
				return false;
			}

			char c = pattern[index];

			if (c == '(')
			{
				index++;
				lexeme = PowerLexeme.Open;
				return true;
			}

			if (c == ')')
			{
				index++;
				lexeme = PowerLexeme.Close;
				return true;
			}

			// "or" counts only after whitespace and when it is followed by whitespace or the end,
			// matched case-insensitively. So a OR b gives Or, while a orb gives And and then the
			// term orb. Whitespace that runs to the end throws.
			if (char.IsWhiteSpace(c))
			{
				while (index < pattern.Length)
				{
					if (char.IsWhiteSpace(pattern[index]) == false)
					{
						var next = pattern.SafeSubstring(index, 2);
						var nextnext = pattern.SafeAt(index + 2);
						if (string.Equals(next, "or", StringComparison.OrdinalIgnoreCase)
							&& (nextnext == null || char.IsWhiteSpace(nextnext.Value)))
						{
							index += 2;
							while (index < pattern.Length && char.IsWhiteSpace(pattern[index]))
							{
								index++;
							}
							lexeme = PowerLexeme.Or;
						}
						else
						{
							lexeme = PowerLexeme.And;
						}
						return true;
					}
					index++;
				}
				throw new PowerParseException(Core.Resources.Search.PowerParseLexingError);
			}

			// A '-' standing alone, as in a - b, is the term "-". Directly before text, as in -a
			// or -(a b), it is Not.
			if (c == '-')
			{
				index++;
				if (index == pattern.Length || char.IsWhiteSpace(pattern[index]))
				{
					lexeme = PowerLexeme.Plain("-");
				}
				else
				{
					lexeme = PowerLexeme.Not;
				}
				return true;
			}

			// Whitespace and parentheses inside quotes are kept. A quote that is the last
			// character, or one that is never closed, ends scanning without yielding a term.
			if (c == '"')
			{
				var sb = new StringBuilder();
				index++;

				if (index == pattern.Length)
				{
					return false;
				}

				while (index < pattern.Length && pattern[index] != '"')
				{
					sb.Append(GetUnescapedChar(pattern[index]));
					index++;
				}

				if (index == pattern.Length && pattern[index - 1] != '"')
				{
					// unclosed quote
					return false;
				}

				lexeme = PowerLexeme.Plain(sb.ToString());
				index++;
				return true;
			}
			else
			{
				// Every character reaching this branch is allowed, so at least one is consumed and
				// the loop advances. Quotes and dashes inside a word, as in a-b, stay part of the
				// term.
				var sb = new StringBuilder();
				while (index < pattern.Length && IsAllowedUnquoted(pattern[index]))
				{
					sb.Append(GetUnescapedChar(pattern[index]));
					index++;
				}
				lexeme = PowerLexeme.Plain(sb.ToString());
				return true;
			}
		}

		private static bool IsAllowedUnquoted(char c)
		{
			return c != '(' && c != ')' && !char.IsWhiteSpace(c);
		}

		private static char GetUnescapedChar(char c)
		{
			return c == QuoteCharacter ? '"': c;
		}

		/// <summary>
		/// Returns null instead of throwing when out of range, so the "or" lookahead works near the
		/// end of the pattern.
		/// </summary>
		private static char? SafeAt(this string s, int offset)
		{
			return offset >= 0 && offset < s.Length ? s[offset] : (char?)null;
		}

		private static string SafeSubstring(this string s, int offset, int length)
		{
			if (offset < 0)
			{
				return null;
			}

			if (offset + length > s.Length)
			{
				return null;
			}

			return s.Substring(offset, length);
		}
	}

	/// <summary>
	/// The parser reads Value only for Plain lexemes. The operator spellings here are not consulted
	/// by it.
	/// </summary>
	internal struct PowerLexeme
	{
		public static readonly PowerLexeme And = new PowerLexeme(PowerLexemeType.And, "&&");
		public static readonly PowerLexeme Or = new PowerLexeme(PowerLexemeType.Or, "||");
		public static readonly PowerLexeme Open = new PowerLexeme(PowerLexemeType.Open, "(");
		public static readonly PowerLexeme Close = new PowerLexeme(PowerLexemeType.Close, ")");
		public static readonly PowerLexeme Not = new PowerLexeme(PowerLexemeType.Not, "!");

		public static readonly PowerLexeme Unknwown = new PowerLexeme(PowerLexemeType.Unknown, String.Empty);

		public static PowerLexeme Plain(string value)
		{
			return new PowerLexeme(PowerLexemeType.Plain, value);
		}

		public readonly PowerLexemeType Type;
		public readonly string Value;

		private PowerLexeme(PowerLexemeType type, string value)
		{
			Type = type;
			Value = value;
		}
	}
}
