using System;
using System.Collections.Generic;

namespace Soltenor.Utilities.Comparers
{
    /// <summary>
    /// Func equality comparer based on the comparer delegate.
    /// </summary>
    public class FuncEqualityComparer<T> : IEqualityComparer<T>
    {
        private readonly Func<T, T, bool> _comparer;

        private readonly Func<T, int> _hash;

        /// <summary>
        /// Both delegates must agree: items equal under the comparer must give the same hash, or
        /// sets and dictionaries miss matches.
        /// </summary>
        public FuncEqualityComparer(Func<T, T, bool> comparer, Func<T, int> hash)
        {
            _comparer = comparer;
            _hash = hash;
        }

        public bool Equals(T x, T y)
        {
            return _comparer.Invoke(x, y);
        }

        public int GetHashCode(T obj)
        {
            return _hash.Invoke(obj);
        }
    }

    /// <summary>
    /// Func group comparer with a group value.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="K"></typeparam>
    public class EqualGroupComparer<T, K> : FuncEqualityComparer<T>
    {
        private readonly Func<T, K> _groupValue;

        /// <summary>
        /// groupValue only supplies a grouping key; it takes no part in Equals or GetHashCode.
        /// </summary>
        public EqualGroupComparer(Func<T, T, bool> comparer, Func<T, int> hash, Func<T, K> groupValue) : base(comparer, hash)
        {
            _groupValue = groupValue;
        }

        /// <summary>
        /// Returns the Group value function for the current comparer.
        /// </summary>
        /// <returns>The group for the passed element</returns>
        public K GroupValue(T value)
        {
            return _groupValue.Invoke(value);
        }
    }
}
