/*
 * Two helpers: an ObservableCollection that routes change notifications through the WPF
 * application dispatcher, and an equality comparer for segment element lists. Two lists are equal
 * when they have the same length and every pair at the same index has equal long-form text. Each
 * pair must also be either two tags with equal Id or two non-tags.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace Soltenor.Core.Domain
{
    /// <summary>
    /// Collection change notifications raised off the dispatcher thread are raised on it; with no
    /// application they are raised on the calling thread.
    /// </summary>
    public class MultiThreadObservableCollection<T> : ObservableCollection<T>
    {
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                base.OnCollectionChanged(e);
            }
            else
            {
                // Invoke blocks the calling thread until handlers finish on the dispatcher thread,
                // so notifications are handled one at a time in change order.
                dispatcher.Invoke(() => base.OnCollectionChanged(e));
            }
        }
    }

    public class SegmentEqualityComparer : IEqualityComparer<List<Segments.SegmentElement>>
    {
        public bool Equals(List<Segments.SegmentElement> first, List<Segments.SegmentElement> second)
        {
            // Both lists must be non-null; a null list throws here.
            if (first.Count == second.Count)
            {
                // Zip pairs elements by index, and since the lengths match, no element is left
                // out.
                var segmentsAreEqualCollection = first.Zip(second, AreEqual);

                return segmentsAreEqualCollection.All(x => x);
            }

            return false;
        }

        private static bool AreEqual(Segments.SegmentElement x, Segments.SegmentElement y)
        {
            if (x.GetText(Enums.TagMode.Long) != y.GetText(Enums.TagMode.Long))
            {
                return false;
            }

            if (x is Segments.TagSegmentElement xTag && y is Segments.TagSegmentElement yTag)
            {
                return xTag.Id == yTag.Id;
            }

            // This is reached when at most one element is a tag, and it returns true only when
            // neither is. A tag therefore never equals plain text with the same long text.
            return (!(x is Segments.TagSegmentElement)) == (!(y is Segments.TagSegmentElement));
        }


        /// <summary>
        /// Built from the long-form texts, so lists that Equals finds equal hash alike.
        /// </summary>
        public int GetHashCode(List<Segments.SegmentElement> obj)
        {
            // The seed is the count. For two elements with text hashes a and b, the result is
            // (2*31 + a)*31 + b, wrapping on overflow in the default unchecked context. Null text
            // adds 0.
            return obj.Aggregate(obj.Count, (h, e) => h * 31 + (e.GetText(Enums.TagMode.Long)?.GetHashCode() ?? 0));
        }
    }
}
