/*
 * Diffs segment matches by their text: matches with identical values pair up, and surplus or
 * unpaired ones are reported for each side.
 */
using Soltenor.Utilities.Comparers;

namespace Soltenor.Core.Segments.Differs
{
    public class StringDiffer : MatchDiffer<SegmentRangeMatch, string>
    {
        public StringDiffer(EqualGroupComparer<SegmentRangeMatch, string> comparer) : 
            base(comparer)
        {
        }

        /// <summary>
        /// Hash and equality both use the match value.
        /// </summary>
        public StringDiffer() : this(new EqualGroupComparer<SegmentRangeMatch, string>(((x, y) => x.Value == y.Value),
                (x => x.Value?.GetHashCode() ?? 0),
                (x => x.Value)))
        {
        }
    }
}
