/*
 * AddRange appends each item in enumeration order through the collection's own Add, so that
 * collection's rules on duplicates apply.
 */
using System.Collections.Generic;

namespace Soltenor.Core.Extensions
{
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                collection.Add(item);
            }
        }
    }
}
