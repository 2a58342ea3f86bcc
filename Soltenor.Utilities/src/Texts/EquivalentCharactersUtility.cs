/*
 * Finds which punctuation characters count as equivalent when text moves between languages.
 * Language names are reduced by prefix to a numeric key, and the pair of keys selects a list of
 * character pairs from a static table. A direct entry for the pair is read forward, and a reversed
 * entry is read backwards. Otherwise the source character is first mapped back to the neutral key
 * 0 and then out to the target language. A character with no match is its own sole equivalent.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Soltenor.Utilities.Texts
{
	public static class EquivalentCharactersUtility
	{
		public static char EmptyCharacter = '\u0000';

		/// <summary>
		/// Keyed by (from, to). Every entry here starts from 0, so a lookup between two non-zero
		/// keys always takes the two-step route in GetEquivalents. A character can appear in
		/// several pairs and so have several equivalents.
		/// </summary>
		private static readonly Dictionary<Tuple<int, int>, List<Tuple<char, char>>> _equivalentCharacters = new Dictionary<Tuple<int, int>, List<Tuple<char, char>>>
																												{
																													{
																														Tuple.Create(0, 0),
																														new List<Tuple<char, char>>
																															{
																																Tuple.Create(',', ','),
																																Tuple.Create(',', '，')
																															}
																													},
																													{
																														Tuple.Create(0, 30724),
																														new List<Tuple<char, char>>
																															{
																																Tuple.Create('.', '。'),
																																Tuple.Create('…', '…'),
																																Tuple.Create(',', '，'),
																																Tuple.Create(':', '：'),
																																Tuple.Create(';', '；'),
																																Tuple.Create('!', '！'),
																																Tuple.Create('?', '？')
																															}
																													},
																													// 30724 - Abbreviation Simplified used for Chinese or Japanese languages
																													// http://www.microsoft.com/Language/en-US/Languages.aspx
																													// http://www.winscp.net/tracker/show_bug.cgi?id=315
																													{
																														Tuple.Create(0, 43),
																														new List<Tuple<char, char>>
																															{
																																Tuple.Create('.', '։'),
																																Tuple.Create('?', '։'),
																																Tuple.Create('?', '՞'),
																																Tuple.Create(':', '.'),
																																Tuple.Create('!', '։'),
																																Tuple.Create('!', '՜'),
																																Tuple.Create('!', '՛')
																															}
																													},
																													// 43 - Armenian
																													// http://www.microsoft.com/Language/en-US/Languages.aspx
																													{
																														Tuple.Create(0, 1),
																														new List<Tuple<char, char>>
																															{
																																Tuple.Create(',', '،'),
																																Tuple.Create(';', '؛'),
																																Tuple.Create('?', '؟'),
																																Tuple.Create('…', '؞')
																															}
																													},
																													{
																														Tuple.Create(0, 8),
																														new List<Tuple<char, char>>
																															{
																																Tuple.Create('?', ';'),
																																Tuple.Create('?', ';')
																															}
																													},
																													{
																														Tuple.Create(0, 30),
																														new List<Tuple<char, char>>
																															{
																																Tuple.Create('?', EmptyCharacter),
																																Tuple.Create('.', EmptyCharacter),
																																Tuple.Create('.', ' ')
																															}
																													}
																												};

		/// <summary>
		/// True when target is in the list for source. When no pair matches, only source itself
		/// counts.
		/// </summary>
		public static bool IsEquivalent(char source, char target, string sourceLanguage, string targetLanguage)
		{
			return GetEquivalents(source, sourceLanguage, targetLanguage).Contains(target);
		}

		public static List<char> GetEquivalents(char source, string sourceLanguage, string targetLanguage)
		{
			var sourceLcid = GetEquivalentLcid(sourceLanguage);
			var targetLcid = GetEquivalentLcid(targetLanguage);

			return GetEquivalents(source, sourceLcid, targetLcid);
		}

		/// <summary>
		/// Treats the source side as the neutral key 0, since an empty name matches none of the
		/// prefixes.
		/// </summary>
		public static List<char> GetEquivalents(char source, string language)
		{
			return GetEquivalents(source, string.Empty, language);
		}

		/// <summary>
		/// Names must not be null, because StartsWith is called on them. Matching is by prefix, so
		/// both 'Chinese (Simplified)' and 'Japanese' get 30724. Unmatched names give 0.
		/// </summary>
		private static int GetEquivalentLcid(string language)
		{
			if (language.StartsWith("Arabic")) return 1;
			if (language.StartsWith("Armenian")) return 43;
			if (language.StartsWith("Chinese")) return 30724;
			if (language.StartsWith("Japanese")) return 30724;
			if (language.StartsWith("Greek")) return 8;
			if (language.StartsWith("Thai")) return 30;

			return 0;
		}

		private static List<char> GetEquivalents(char source, int sourceLcid, int targetLcid)
		{
			List<Tuple<char, char>> charsPair;

			// Forward entry: from key 0 to 30724, the pairs with '.' on the left give ['。'].
			if (_equivalentCharacters.TryGetValue(Tuple.Create(sourceLcid, targetLcid), out charsPair))
			{
				return charsPair.Where(c => c.Item1 == source).Select(c => c.Item2).DefaultIfEmpty(source).ToList();
			}

			// Reversed entry: from 30724 back to 0, '，' is found on the right side and yields
			// [','].
			if (_equivalentCharacters.TryGetValue(Tuple.Create(targetLcid, sourceLcid), out charsPair))
			{
				return charsPair.Where(c => c.Item2 == source).Select(c => c.Item1).DefaultIfEmpty(source).ToList();
			}

			// no pairs between two languages - start empty language
			_equivalentCharacters.TryGetValue(Tuple.Create(0, sourceLcid), out charsPair);
			List<Tuple<char, char>> endPairs;
			_equivalentCharacters.TryGetValue(Tuple.Create(0, targetLcid), out endPairs);
			// Without a table from 0 to the target there is no second step, so the character is
			// returned unchanged.
			if (endPairs == null)
			{
				return new List<char> { source };
			}

			// Step one undoes the source language's mapping. For example, from 30724 the character
			// '，' becomes [',']. A character not found on the right side stays as it is.
			var firstConversion = charsPair.Where(c => c.Item2 == source).Select(c => c.Item1).DefaultIfEmpty(source).ToList();

			// Step two maps those neutral characters into the target. Continuing the example with
			// target key 1, ',' gives ['،']. If nothing maps, the result is [source].
			return endPairs.Where(c => firstConversion.Contains(c.Item1)).Select(c => c.Item2).DefaultIfEmpty(source).ToList();
		}
	}
}
