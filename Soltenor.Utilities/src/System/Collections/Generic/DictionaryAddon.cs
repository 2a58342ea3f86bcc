/*
 * Wraps an IDictionary so that reading a missing key yields a fallback instead of throwing. The
 * const wrapper returns a fixed value without storing it. The two factory wrappers compute a
 * value, either from nothing or from the key, and write it into the wrapped dictionary so later
 * reads find it. Every read, the indexer included, goes through the subclass TryGetValue. All
 * other members forward to the wrapped dictionary, which stays shared with the caller.
 */
namespace System.Collections.Generic
{
    public static class DictionaryAddon
    {
        public static IDictionary<TKey, TValue> WithDefaultValue<TKey, TValue>(this IDictionary<TKey, TValue> dic, TValue def)
        {
            return new DictionaryDefaultConstWrapper<TKey, TValue>(dic, def);
        }

        public static IDictionary<TKey, TValue> WithDefaultValue<TKey, TValue>(this IDictionary<TKey, TValue> dic)
        {
            // default(TValue) is null for reference types and zero for numbers.
            return new DictionaryDefaultConstWrapper<TKey, TValue>(dic, default(TValue));
        }


        public static IDictionary<TKey, TValue> WithDefaultValue<TKey, TValue>(this IDictionary<TKey, TValue> dic,
            Func<TValue> def)
        {
            return new DictionaryDefaultFuncWrapper<TKey, TValue>(dic, def);
        }

        public static IDictionary<TKey, TValue> WithDefaultValue<TKey, TValue>(this IDictionary<TKey, TValue> dic,
            Func<TKey, TValue> def)
        {
            return new DictionaryDefaultFuncParamWrapper<TKey, TValue>(dic, def);
        }


        private class DictionaryDefaultConstWrapper<TKey, TValue> : DictionaryDefaultWrapper<TKey, TValue>
        {
            private readonly TValue _defaultValue;

            public DictionaryDefaultConstWrapper(IDictionary<TKey, TValue> dic, TValue def)
                : base(dic)
            {
                _defaultValue = def;
            }

            public override bool TryGetValue(TKey key, out TValue value)
            {
                if (!Dic.TryGetValue(key, out value))
                {
                    // Nothing is stored, so reading a missing key leaves Count and Keys unchanged.
                    value = _defaultValue;
                }
                // Always true, since every key has a value.
                return true;
            }
        }

        private class DictionaryDefaultFuncWrapper<TKey, TValue> : DictionaryDefaultWrapper<TKey, TValue>
        {
            private readonly Func<TValue> _defaultValue;

            public DictionaryDefaultFuncWrapper(IDictionary<TKey, TValue> dic, Func<TValue> def)
                : base(dic)
            {
                _defaultValue = def;
            }

            public override bool TryGetValue(TKey key, out TValue value)
            {
                if (Dic.TryGetValue(key, out value))
                    return true;

                value = _defaultValue();
                // Storing means the factory runs once per key and later reads return the same
                // object. For example, over {a:1} with factory () => 0, reading b returns 0 and
                // Count goes from 1 to 2.
                this[key] = value;

                return true;
            }
        }

        private class DictionaryDefaultFuncParamWrapper<TKey, TValue> : DictionaryDefaultWrapper<TKey, TValue>
        {
            private readonly Func<TKey, TValue> _defaultValue;

            public DictionaryDefaultFuncParamWrapper(IDictionary<TKey, TValue> dic, Func<TKey, TValue> def)
                : base(dic)
            {
                _defaultValue = def;
            }

            public override bool TryGetValue(TKey key, out TValue value)
            {
                if (Dic.TryGetValue(key, out value))
                    return true;

                // The missing key is passed to the factory, so the fallback can depend on it.
                value = _defaultValue(key);
                this[key] = value;

                return true;
            }
        }

        private abstract class DictionaryDefaultWrapper<TKey, TValue> : IDictionary<TKey, TValue>
        {
            /// <summary>
            /// This is the wrapped dictionary. All writes land here and are visible to anyone else
            /// holding it.
            /// </summary>
            protected readonly IDictionary<TKey, TValue> Dic;

            protected DictionaryDefaultWrapper(IDictionary<TKey, TValue> dic)
            {
                Dic = dic;
            }

            public abstract bool TryGetValue(TKey key, out TValue value);

            public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
            {
                // Enumeration, Count, Keys and Values cover only stored entries, not keys answered
                // by a fallback.
                return this.Dic.GetEnumerator();
            }

            Collections.IEnumerator Collections.IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator();
            }

            public void Add(KeyValuePair<TKey, TValue> item)
            {
                this.Dic.Add(item);
            }

            public void Clear()
            {
                this.Dic.Clear();
            }

            public bool Contains(KeyValuePair<TKey, TValue> item)
            {
                return this.Dic.Contains(item);
            }

            public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
            {
                this.Dic.CopyTo(array, arrayIndex);
            }

            public bool Remove(KeyValuePair<TKey, TValue> item)
            {
                return this.Dic.Remove(item);
            }

            public int Count
            {
                get { return this.Dic.Count; }
            }

            public bool IsReadOnly
            {
                get { return this.Dic.IsReadOnly; }
            }

            public bool ContainsKey(TKey key)
            {
                // True for every key, since the indexer never fails for a missing one.
                return true;
            }

            public void Add(TKey key, TValue value)
            {
                this.Dic.Add(key, value);
            }

            public bool Remove(TKey key)
            {
                return this.Dic.Remove(key);
            }

            public TValue this[TKey key]
            {
                get
                {
                    TValue r;
                    // The return value is ignored because each wrapper's TryGetValue always
                    // returns true and fills r.
                    TryGetValue(key, out r);
                    return r;
                }
                // Setting goes straight to the wrapped dictionary, which both factory wrappers use
                // to store computed values.
                set { this.Dic[key] = value; }
            }

            public ICollection<TKey> Keys
            {
                get { return this.Dic.Keys; }
            }

            public ICollection<TValue> Values
            {
                get { return this.Dic.Values; }
            }
        }
    }
}
