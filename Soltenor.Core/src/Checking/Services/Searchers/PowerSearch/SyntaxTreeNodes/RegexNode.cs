/*
 * Leaf of the power-search syntax tree that tests one regex against a segment view, optionally
 * negated.
 */
namespace Soltenor.Core.Checking.Services.Searchers.PowerSearch.SyntaxTreeNodes
{
    internal class RegexNode : PowerNodeBase
    {
        #region Properties

        internal readonly System.Text.RegularExpressions.Regex Pattern;
        internal bool IsInverted { get; private set; }

        #endregion

        #region Ctor

        public RegexNode(System.Text.RegularExpressions.Regex pattern)
        {
            Pattern = pattern;
            IsInverted = false;
        }

        #endregion

        #region Methods

        internal override PowerNodeBase Inverse()
        {
            // The new node shares the same Regex and flips the flag, so inverting twice restores
            // the original meaning.
            return new RegexNode(Pattern) { IsInverted = !IsInverted };
        }

        public override bool Match(Segments.Views.ISegmentView view, out System.Collections.Generic.IEnumerable<Segments.SegmentRange> matchedRanges)
        {
            // The ranges are materialized once, so they can be both counted and returned.
            var ranges = view.GetRanges(Pattern).ToArray();
            if (IsInverted)
            {
                // An inverted node succeeds only when nothing matched, so it has no ranges to
                // report.
                matchedRanges = System.Linq.Enumerable.Empty<Segments.SegmentRange>();
                return ranges.Length == 0;
            }

            matchedRanges = ranges;
            return ranges.Length != 0;
        }

        #endregion
    }
}
