using System;
using System.Collections.Generic;
using System.Linq;
using Soltenor.Utilities.Texts.Tokenization;

namespace Soltenor.Utilities.Texts
{
	public static class TokenizedTextSearcher
	{
		/// <summary>
		/// Returns where sublist appears in fullList as a run of tokens with equal Text.
		/// </summary>
		public static List<Occurence> FindSublistOccurrences(List<TextToken> fullList, List<TextToken> sublist)
		{
			if (fullList.Count < sublist.Count || sublist.Count == 0)
			{
				// the sublist can't be in the fullList or not a valid sublist
				return new List<Occurence>();
			}

			var firstToken = sublist.First();
			// IndexOf returns the first token equal to t, so a repeated token object or an equal
			// one can report an earlier index.
			var indexes = fullList.FindAll(t => t.Text == firstToken.Text).Select(t => fullList.IndexOf(t)).Where(i => i + sublist.Count - 1 < fullList.Count)
				.Where(i => AreListSame(fullList.GetRange(i, sublist.Count), sublist)).ToList();

			if (!indexes.Any())
			{
				// there is no sublist
				return new List<Occurence>();
			}

			// remove indexes that are near one to another
			var toRemove = new List<int>();
			// When two matches lie closer together than the sublist length, the earlier one is
			// dropped, so matches that overlap are not all reported.
			for (var i = 1; i < indexes.Count; i++)
			{
				if (indexes[i] - indexes[i - 1] < sublist.Count)
				{
					toRemove.Add(i - 1);
				}
			}
			// also remove the last - not valid if closest to end
			if (fullList.Count - indexes.Last() < sublist.Count)
			{
				toRemove.Add(indexes.Count - 1);
			}
			toRemove.Reverse();

			foreach (var i in toRemove)
			{
				indexes.RemoveAt(i);
			}

			if (!indexes.Any())
			{
				return new List<Occurence>();
			}

			var foundOccurences = new List<Occurence>();
			foreach (var index in indexes)
			{
				var subList = fullList.GetRange(index, sublist.Count);
				if (AreListSame(subList, sublist))
				{
					// Each token is padded to its Length, so the text matches the span the tokens
					// covered in the source.
					foundOccurences.Add(new Occurence(index, string.Join("", subList.Select(x => x.Text.PadRight(x.Length)))));
				}
			}

			return foundOccurences;
		}

		private static bool AreListSame(List<TextToken> first, List<TextToken> second)
		{
			if (first.Count != second.Count) return false;

			return !first.Where((t, i) => t.Text != second[i].Text).Any();
		}
	}
}
