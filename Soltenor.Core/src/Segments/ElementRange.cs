/*
 * Describes an inclusive span of character positions inside one segment element. Start above End
 * is the empty range.
 */
using System.Diagnostics;

namespace Soltenor.Core.Segments
{
    [DebuggerDisplay("{Element.Text} [{Start} - {End}]")]
    public class ElementRange
    {
        public SegmentElement Element { get; set; }
        public int Start { get; set; }
        public int End { get; set; }
        /// <summary>
        /// Both ends count: Start 2 and End 4 give 3. The one-position constructor sets End to
        /// start - 1, so Length is 0 and IsEmpty is true.
        /// </summary>
        public int Length { get { return End - Start + 1; } }

        public ElementRange(SegmentElement element, int start)
            : this(element, start, start - 1) { }

        public ElementRange(SegmentElement element, int start, int end)
        {
            Element = element;
            Start = start;
            End = end;
        }

        public bool IsEmpty
        {
            get { return Start > End; }
        }

        /// <summary>
        /// True when this range lies wholly within er's bounds. The Element of either range is not
        /// compared.
        /// </summary>
        public bool IncudedIn(ElementRange er)
        {
            return er.Start <= Start && End <= er.End;
        }
    }
}
