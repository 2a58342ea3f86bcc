/*
 * Holds the two-operand node base and the conjunction node the parser builds for And. AndNode
 * matches when both operands match, and it inverts by rewriting itself into an OrNode of inverted
 * operands, so -(a b) becomes (-a) or (-b).
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Segments.Views;

namespace Soltenor.Core.Checking.Services.Searchers.PowerSearch.SyntaxTreeNodes
{
	internal abstract class BinaryNode : PowerNodeBase
	{
		internal readonly PowerNodeBase Left;
		internal readonly PowerNodeBase Right;

		protected BinaryNode(PowerNodeBase left, PowerNodeBase right)
		{
			Left = left;
			Right = right;
		}
	}

	internal class AndNode : BinaryNode
	{
		public AndNode(PowerNodeBase left, PowerNodeBase right)
			: base(left, right)
		{
		}

		internal override PowerNodeBase Inverse()
		{
			// De Morgan's Law
			return new OrNode(Left.Inverse(), Right.Inverse());
		}

		public override bool Match(ISegmentView view, out IEnumerable<Segments.SegmentRange> matchedRanges)
		{
			IEnumerable<Segments.SegmentRange> leftRanges;
			var rightRanges = Enumerable.Empty<Segments.SegmentRange>();

			bool result = Left.Match(view, out leftRanges);
			// Right is evaluated only when Left matched. On success the left ranges come first,
			// followed by the right ranges.
			result = result && Right.Match(view, out rightRanges);

			matchedRanges = result ?
				leftRanges.Concat(rightRanges) :
				Enumerable.Empty<Segments.SegmentRange>();

			return result;
		}
	}
}
