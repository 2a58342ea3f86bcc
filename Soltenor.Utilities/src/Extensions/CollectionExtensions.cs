using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Soltenor.Utilities.Extensions
{
    public static class CollectionExtensions
    {
        public static string ToDelimitedString<T>(this IEnumerable<T> source, string delimiter)
        {
            return string.Join(delimiter, source);
        }

        /// <summary>
        /// Keeps the first item of each key, in the source order.
        /// </summary>
        public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            var seen = new HashSet<TKey>();
            return source.Where(x => seen.Add(keySelector(x)));
        }

        public static ObservableCollection<T> AsObservable<T>(this IEnumerable<T> source)
        {
            return new ObservableCollection<T>(source);
        }

        /// <summary>
        /// True when the collection exists and holds at least one item.
        /// </summary>
        public static bool IsNotNullAndFull(this IEnumerable source)
        {
            return source != null && source.Cast<object>().Any();
        }
    }
}
