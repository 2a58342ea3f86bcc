/*
 * Thread-safe memoizing caches that build a value from a factory on the first request for a key
 * and return the stored value afterwards; Clear forces rebuilding. The two-key form wraps both
 * keys in a PairKey struct and adapts the factory to take it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Soltenor.Core.Utils
{
	public class StaticCache<TKey, TValue>
	{
		private readonly ConcurrentDictionary<TKey, TValue> _dictionary = new ConcurrentDictionary<TKey, TValue>();
		private readonly Func<TKey, TValue> _factory;

		public StaticCache(Func<TKey, TValue> factory)
		{
			_factory = factory;
		}

		public TValue Cache(TKey key)
		{
			// Under concurrent first requests the factory may run more than once for a key, but
			// only one result is stored and returned to all callers.
			return _dictionary.GetOrAdd(key, _factory);
		}

		public void Clear()
		{
			_dictionary.Clear();
		}
	}

	public class StaticCache<TFirstKey, TSecondKey, TValue>
	{
		private readonly ConcurrentDictionary<PairKey, TValue> _dictionary = new ConcurrentDictionary<PairKey, TValue>();
		private readonly Func<PairKey, TValue> _factory;

		public StaticCache(Func<TFirstKey, TSecondKey, TValue> factory)
		{
			_factory = (key) => factory(key.First, key.Second);
		}

		public TValue Cache(TFirstKey firstKey, TSecondKey secondKey)
		{
			return _dictionary.GetOrAdd(new PairKey(firstKey, secondKey), _factory);
		}

		public void Clear()
		{
			_dictionary.Clear();
		}

		private struct PairKey : IEquatable<PairKey>
		{
			public TFirstKey First { get; private set; }
			public TSecondKey Second { get; private set; }

			public PairKey(TFirstKey first, TSecondKey second) : this()
			{
				Second = second;
				First = first;
			}

			public bool Equals(PairKey other)
			{
				return EqualityComparer<TFirstKey>.Default.Equals(First, other.First) &&
					   EqualityComparer<TSecondKey>.Default.Equals(Second, other.Second);
			}

			public override int GetHashCode()
			{
				// Both keys must be non-null, since GetHashCode is called on them directly.
				return CombineHashCodes(First.GetHashCode(), Second.GetHashCode());
			}

			private static int CombineHashCodes(int h1, int h2)
			{
				// Computes h1 * 33 XOR h2 with unchecked wraparound, so h1 = 1 and h2 = 2 give 33
				// ^ 2 = 35.
				return ((h1 << 5) + h1) ^ h2;
			}
		}
	}
}
