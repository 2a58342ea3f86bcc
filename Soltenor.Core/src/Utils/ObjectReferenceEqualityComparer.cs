/*
 * Identity comparison for class keys: == on a class-constrained T compares references, and
 * RuntimeHelpers.GetHashCode ignores overrides, so DictByReference dictionaries keep equal but
 * distinct objects as separate keys.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Soltenor.Core.Utils
{
	/// <summary>
	/// Reference comparer for object keys in a dictionary
	/// </summary>
	public class ObjectReferenceEqualityComparer<T> : EqualityComparer<T>
		where T : class
	{
		public override bool Equals(T x, T y)
		{
			return x == y;
		}

		public override int GetHashCode(T obj)
		{
			return RuntimeHelpers.GetHashCode(obj);
		}
	}

	public static class DictByReference
	{
		public static Dictionary<T, TValue> Create<T, TValue>() where T : class
		{
			return new Dictionary<T, TValue>(new ObjectReferenceEqualityComparer<T>());
		}
	}
}
