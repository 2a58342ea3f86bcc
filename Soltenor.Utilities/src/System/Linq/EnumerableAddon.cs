using System.Collections.Generic;

namespace System.Linq
{
    public static class EnumerableAddon
    {
        /// <summary>
        /// Performs the same operation as select from Enumerable does, except the output is of type <code>T[]</code>.
        /// </summary>
        /// <param name="collection">Collection to iterate.</param>
        /// <param name="converter">Delegate to perform the conversion.</param>
        public static TOut[] ConvertAll<TIn, TOut>(this ICollection<TIn> collection, Func<TIn, TOut> converter)
        {
            if (collection == null)
                throw new ArgumentNullException("collection");
            if (converter == null)
                throw new ArgumentNullException("converter");

            // An empty collection returns the shared empty array instead of allocating.
            if (collection.Count == 0)
                return Arrays<TOut>.Empty;

            // The result is sized from Count, so a collection whose enumeration yields more items
            // than Count throws an index error.
            var result = new TOut[collection.Count];
            var index = 0;
            foreach (var item in collection)
            {
                result[index++] = converter(item);
            }
            return result;
        }

        /// <summary>
        /// Performs the same operation as <see cref="Enumerable.ToArray{TSource}"/> from enumerable does,
        /// except the static type of the output parameter is not the concrete <code>T[]</code> but <see cref="ICollection{T}"/>
        /// to allow end-user to prevent JIT allocation that will happen during the cast.
        /// The real run-time type of the output is the same as <see cref="Enumerable.ToArray{TSource}"/>.
        /// </summary>
        public static ICollection<T> Eval<T>(this IEnumerable<T> source)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            return source.ToArray();
        }

        /// <summary>
        /// Performs the same transformation as <see cref="Enumerable.Select{TSource,TResult}"/> from Enumerable does,
        /// except the static type of the output parameter is not the concrete <code>TResult[]</code> but <see cref="ICollection{T}"/>
        /// to allow end-user to prevent JIT allocation that will happen during the cast.
        /// The real run-time type of the output is the same as using <see cref="Enumerable.Select{TSource,TResult}"/>.
        /// The implementation of the method will use array optimization.
        /// </summary>
        public static ICollection<TTarget> Eval<TSource, TTarget>(this IEnumerable<TSource> source, Func<TSource, TTarget> selector)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            // A collection of known size is converted straight into an exact-size array; other
            // sequences go through Select and ToArray.
            var collection = source as ICollection<TSource>;
            return collection != null
                ? collection.ConvertAll(selector)
                : source.Select(selector).ToArray();
        }

        /// <summary>
        /// Find the first element of a collection that specify a provided lambda,
        /// or return the value of <paramref name="fallbackValue"/> if no item was found.
        /// See also: http://msdn.microsoft.com/en-us/library/z883w3dc(v=vs.100).aspx
        /// </summary>
        /// <param name="collection">Collection to iterate.</param>
        /// <param name="predicate">Determines the value to search.</param>
        /// <param name="fallbackValue">Value that will be returned if the predicate could not find the relevant item in the collection.</param>
        public static T FirstOrSpecified<T>(this IEnumerable<T> collection, Func<T, bool> predicate, T fallbackValue)
        {
            // Only the first match is evaluated, and the enumerator is disposed even on return.
            using (var enumerator = collection.Where(predicate).GetEnumerator())
            {
                if (enumerator.MoveNext())
                    return enumerator.Current;
            }

            // Also reached when the collection is empty.
            return fallbackValue;
        }
    }
}
