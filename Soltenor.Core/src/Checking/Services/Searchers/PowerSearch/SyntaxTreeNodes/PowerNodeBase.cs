/*
 * Base of the power-search syntax tree nodes: each matches a segment view, returns the matched
 * ranges, and builds its logical negation through Inverse.
 */
namespace Soltenor.Core.Checking.Services.Searchers.PowerSearch.SyntaxTreeNodes
{
    internal abstract class PowerNodeBase : IPowerNode
    {
        #region Methods

        internal abstract PowerNodeBase Inverse();

        public abstract bool Match(Segments.Views.ISegmentView view, out System.Collections.Generic.IEnumerable<Segments.SegmentRange> matchedRanges);

        #endregion
    }
}
