/*
 * Finds approximate occurrences of a token pattern in a token text; each match ends at a word end
 * and starts at a word start or at the first token. Context fills an edit-distance table in which
 * a match may restart at any word start. Matches reads the last row at each word end within the
 * threshold, backtraces to the start, and drops any match that contains or lies inside a
 * lower-distance one. Costs come from the given ICostCalculator, or unit costs when none is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Soltenor.Utilities.Algorithms.FuzzyMatching
{
	public class FuzzyMatcher
	{
		public static FuzzyMatchResult<T>[] Find<T>(T[] text, T[] pattern, int threshold, IndexRange[] wordBorders, ICostCalculator<T> costCalculator = null)
		{
			var context = new Context<T>(text, pattern, wordBorders, costCalculator);
			return Matches(context, threshold);
		}

		public static FuzzyMatchResult<T>[] FindOrderedMatches<T>(T[] text, T[] pattern, int threshold, IndexRange[] wordBorders, ICostCalculator<T> costCalculator = null)
		{
			var matches = Find(text, pattern, threshold, wordBorders, costCalculator);
			// Sorts by ascending distance; Array.Sort is not stable, so matches with equal
			// distance have no fixed order.
			Array.Sort(matches);
			return matches;
		}

		private class Context<T>
		{
			public readonly int[,] Dist;
			public readonly T[] Text;
			public readonly T[] Pattern;
			public readonly HashSet<int> StartOffsets;
			public readonly HashSet<int> EndOffsets;
			public ICostCalculator<T> CostOf { get; private set; }

			public Context(T[] text, T[] pattern, IndexRange[] wordBorders, ICostCalculator<T> costCalculator)
			{
				CostOf = costCalculator ?? DefaultCostCalculator<T>.Instance;
				Text = text;
				Pattern = pattern;
				// Word borders become 1-based text columns for each word's first and last token.
				// Example: borders at offsets 0 and 2, each of length 2, give starts {1,3} and
				// ends {2,4}.
				StartOffsets = new HashSet<int>(wordBorders.Select(wb => wb.Offset + 1));
				EndOffsets = new HashSet<int>(wordBorders.Select(wb => wb.Offset + wb.Length));
				Dist = FigureDistances();
			}

			private int[,] FigureDistances()
			{
				var res = new int[Pattern.Length + 1, Text.Length + 1];
				// Row 0 is the cost of text skipped before the pattern begins. It resets to one
				// token's cost at each word start, so only tokens skipped since the latest word
				// start are charged.
				for (var j = 1; j <= Text.Length; j++)
					res[0, j] = StartOffsets.Contains(j)
															? CostOf.Insert(Text[j - 1])
															: res[0, j - 1] + CostOf.Insert(Text[j - 1]);

				for (var i = 1; i <= Pattern.Length; i++)
				{
					res[i, 0] = res[i - 1, 0] + CostOf.Insert(Pattern[i - 1]);
					for (var j = 1; j <= Text.Length; j++)
					{
						// At a word start the diagonal may also come from column 0, so the match
						// can start fresh at this token with the first i-1 pattern tokens charged
						// as inserts.
						var substCost = (StartOffsets.Contains(j) ? Math.Min(res[i - 1, 0], res[i - 1, j - 1]) : res[i - 1, j - 1])
														+ CostOf.Replace(Pattern[i - 1], Text[j - 1]);
						var removeSecondCost = res[i - 1, j] + CostOf.Insert(Pattern[i - 1]);
						var removeFirstCost = res[i, j - 1] + CostOf.Remove(Text[j - 1]);
						res[i, j] = Math.Min(substCost, Math.Min(removeSecondCost, removeFirstCost));
					}
				}

				return res;
			}
		}

		private static FuzzyMatchResult<T>[] Matches<T>(Context<T> c, int threshold)
		{
			var res = new HashSet<FuzzyMatchResult<T>>();
			for (var finish = 0; finish <= c.Text.Length; finish++)
			{
				var minDistance = c.Dist[c.Pattern.Length, finish];
				if (minDistance <= threshold && c.EndOffsets.Contains(finish))
				{
					var startPointer = BacktraceOffset(c, c.Pattern.Length, finish);
					// startPointer is 1-based and finish is the inclusive 1-based last token,
					// which gives a 0-based offset and an inclusive length.
					res.Add(new FuzzyMatchResult<T>(startPointer - 1, finish - startPointer + 1, minDistance, c.Text));
				}
			}

			LocalList<FuzzyMatchResult<T>> toDelete = default;
			// Pairs with equal distance never remove each other, and matches that only overlap
			// without containment are both kept.
			foreach (var match in res)
			{
				foreach (var other in res)
				{
					if (IsWorseMatch(other, match))
					{
						toDelete.Add(other);
					}
				}
			}

			res.ExceptWith(toDelete);
			return res.ToArray();
		}

		private static bool IsWorseMatch<T>(FuzzyMatchResult<T> r2, FuzzyMatchResult<T> r1)
		{
			return ((r2.Offset >= r1.Offset && r2.EndOffset <= r1.EndOffset) || (r1.Offset >= r2.Offset && r1.EndOffset <= r2.EndOffset))
							&& r2.Distance > r1.Distance;
		}

		private static int BacktraceOffset<T>(Context<T> c, int patternEndOffset, int textEndOffset)
		{
			if (patternEndOffset == 0 && textEndOffset == 0)
				throw new ArgumentException("Can't backtrace path from [0, 0]");

			if (textEndOffset == 1)
				return 1;

			// With the pattern used up, the walk moves left to the nearest word start so the span
			// begins on a word boundary.
			if (patternEndOffset == 0)
				return c.StartOffsets.Contains(textEndOffset)
								? textEndOffset
								: BacktraceOffset(c, 0, textEndOffset - 1);

			var substCost = c.CostOf.Replace(c.Pattern[patternEndOffset - 1], c.Text[textEndOffset - 1]);
			var substPrevPathDist = c.Dist[patternEndOffset - 1, textEndOffset - 1] + substCost;
			var removeFirstPathDist = c.Dist[patternEndOffset, textEndOffset - 1] + c.CostOf.Remove(c.Text[textEndOffset - 1]);
			var removeSecondPathDist = c.Dist[patternEndOffset - 1, textEndOffset] + c.CostOf.Insert(c.Pattern[patternEndOffset - 1]);
			var minDist = c.Dist[patternEndOffset, textEndOffset];
			// Ties prefer the diagonal, then skipping a text token, then a pattern-only step.
			if (minDist == substPrevPathDist)
				return BacktraceOffset(c, patternEndOffset - 1, textEndOffset - 1);

			if (minDist == removeFirstPathDist)
				return BacktraceOffset(c, patternEndOffset, textEndOffset - 1);

			if (minDist == removeSecondPathDist)
				return BacktraceOffset(c, patternEndOffset - 1, textEndOffset);

			// No plain move reproduces the cell here, so its value came from the column-0 shortcut
			// at a word start, and the match starts at this token.
			return textEndOffset;
		}
	}

	public class FuzzyMatchResult<T> : IComparable<FuzzyMatchResult<T>>
	{
		public readonly int Offset;
		public readonly int Length;
		public readonly int Distance;

		internal readonly int EndOffset;
		public T[] Value { get; private set; }

		internal FuzzyMatchResult(int offset, int length, int distance, T[] text)
		{
			Offset = offset;
			Length = length;
			Distance = distance;
			// EndOffset is the inclusive index of the last token; an empty match uses its own
			// offset.
			EndOffset = length == 0 ? offset : offset + length - 1;
			Value = new T[length];
			for (var i = 0; i < length; i++)
			{
				Value[i] = text[offset + i];
			}
		}

		public int CompareTo(FuzzyMatchResult<T> other)
		{
			return Distance - other.Distance;
		}
	}
}
