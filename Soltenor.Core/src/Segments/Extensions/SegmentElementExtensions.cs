/*
 * Decides whether content is locked: an element is locked when it is a value tag whose Id starts
 * with "lock", and a segment is entirely locked when it holds at least one locked element and
 * every other element shows no text. The segment check reuses the element check twice, first to
 * require a locked element and then to let locked elements through its loop.
 */
using System.Linq;

namespace Soltenor.Core.Segments.Extensions
{
    public static class SegmentElementExtensions
    {
        public static bool IsLockedContent(this SegmentElement element)
        {
            var valueTag = element as ValueTagSegmentElement;
            if (valueTag == null)
            {
                return false;
            }

            return valueTag.Id != null && valueTag.Id.StartsWith("lock");
        }

        public static bool IsEntirelyLockedContent(this ISegment segment)
        {
            var elements = segment.GetAllElements();
            if (elements == null || !elements.Any())
            {
                return false;
            }

            // A segment made only of blank text and plain tags is therefore not locked.
            if (!elements.Any(e => e.IsLockedContent()))
            {
                return false;
            }

            foreach (var element in elements)
            {
                if (element.IsLockedContent())
                {
                    continue;
                }

                if (element is TagSegmentElement && !(element is ValueTagSegmentElement))
                {
                    continue;
                }

                var textSegmentElement = element as TextSegmentElement;
                if (textSegmentElement != null)
                {
                    if (string.IsNullOrWhiteSpace(textSegmentElement.Text))
                    {
                        continue;
                    }
                    return false;
                }

                var valueSegmentElement = element as ValueTagSegmentElement;
                if (valueSegmentElement != null)
                {
                    if (string.IsNullOrWhiteSpace(valueSegmentElement.Value))
                    {
                        continue;
                    }
                    return false;
                }
            }

            // Reached when nothing visible is left, because elements of any other type are passed
            // over. Example: a locked tag, " " and a plain tag give true.
            return true;
        }
    }
}
