/*
 * OR node of the power-search syntax tree: it matches when either child matches and reports the
 * ranges of both children. Inverse follows De Morgan's law, so NOT (A OR B) becomes (NOT A) AND
 * (NOT B).
 */
namespace Soltenor.Core.Checking.Services.Searchers.PowerSearch.SyntaxTreeNodes
{
    internal class OrNode : BinaryNode
    {
        #region Ctor

        public OrNode(PowerNodeBase left, PowerNodeBase right)
            : base(left, right)
        {
        }

        #endregion

        #region Methods

        internal override PowerNodeBase Inverse()
        {
            return new AndNode(Left.Inverse(), Right.Inverse());
        }

        public override bool Match(Segments.Views.ISegmentView view, out System.Collections.Generic.IEnumerable<Segments.SegmentRange> matchedRanges)
        {
            System.Collections.Generic.IEnumerable<Segments.SegmentRange> leftMatched;
            System.Collections.Generic.IEnumerable<Segments.SegmentRange> rightMatched = System.Linq.Enumerable.Empty<Segments.SegmentRange>();

            var result = Left.Match(view, out leftMatched);
            // |= does not short-circuit, so Right is matched even when Left already succeeded and
            // both sides' ranges are collected.
            result |= Right.Match(view, out rightMatched);
            matchedRanges = System.Linq.Enumerable.Concat(leftMatched, rightMatched);
            return result;
        }

        #endregion
    }
}
