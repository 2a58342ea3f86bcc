using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Collections.Specialized;

namespace Soltenor.Core.Extensions
{
    public class RangeObservableCollection<T> : ObservableCollection<T>
    {
        public RangeObservableCollection()
        {
        }

        public RangeObservableCollection(IEnumerable<T> items)
            : base(items)
        {
        }

        /// <summary>
        /// Replaces the contents and raises a single Reset in place of one event per item.
        /// </summary>
        public void ReplaceAll(IEnumerable<T> items)
        {
            // The check comes before anything is cleared, so a null argument leaves the collection
            // untouched.
            if (items == null) throw new ArgumentNullException(nameof(items));

            // Throws if called from inside a CollectionChanged handler while more than one handler
            // is attached.
            CheckReentrancy();

            // Clear without the usual single-item PropertyChanged notifications
            Items.Clear();

            // Add all items without notifying per-item
            foreach (var item in items)
            {
                Items.Add(item);
            }

            RaiseReset();
        }

        /// <summary>
        /// Removes every item from the collection that is present in <paramref name="items"/> with
        /// a single CollectionChanged/PropertyChanged notification instead of one per removed item.
        /// </summary>
        public void RemoveRange(IEnumerable<T> items)
        {
            if (items == null) throw new ArgumentNullException(nameof(items));

            CheckReentrancy();

            // Matching uses the default equality of T; duplicates in the input are collapsed.
            HashSet<T> toRemove = new HashSet<T>(items);

            // If there is nothing to remove, no event is raised.
            if (toRemove.Count == 0) return;

            List<T> kept = Items.Where(item => !toRemove.Contains(item)).ToList();

            // When nothing matched, this returns without raising a Reset.
            if (kept.Count == Items.Count) return;   // none of the items were present

            Items.Clear();

            foreach (T item in kept)
            {
                Items.Add(item);
            }

            RaiseReset();
        }

        /// <summary>
        /// Listeners that bind by property name need both Count and the indexer to refresh after a
        /// Reset.
        /// </summary>
        private void RaiseReset()
        {
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
