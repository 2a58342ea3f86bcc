/*
 * Plain data holder that pairs a start position with two lengths, ActualLength and ViewLength, all
 * settable after construction.
 */
namespace Soltenor.Core.Segments
{
    public class SkippingViewRange
    {
        public int Start { get; set; }
        public int ActualLength { get; set; }
        public int ViewLength { get; set; }

        public SkippingViewRange(int start, int actualLength, int viewLength)
        {
            Start = start;
            ActualLength = actualLength;
            ViewLength = viewLength;
        }
    }
}
