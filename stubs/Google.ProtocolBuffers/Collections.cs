// Stand-in for Google.ProtocolBuffers 2.4 lite (protobuf-csharp-port): the repeated-field lists of
// the generated messages, which freeze once the message is built.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Google.ProtocolBuffers.Collections
{
    public interface IPopsicleList<T> : IList<T>
    {
        void Add(IEnumerable<T> collection);
    }

    public sealed class PopsicleList<T> : IPopsicleList<T>
    {
        private readonly List<T> _items = new List<T>();
        private bool _readOnly;

        public void MakeReadOnly() { _readOnly = true; }

        private void ValidateModification()
        {
            if (_readOnly) throw new NotSupportedException("List is read-only");
        }

        public T this[int index]
        {
            get => _items[index];
            set { ValidateModification(); _items[index] = value; }
        }

        public int Count => _items.Count;
        public bool IsReadOnly => _readOnly;
        public void Add(T item) { ValidateModification(); _items.Add(item); }
        public void Add(IEnumerable<T> collection) { ValidateModification(); _items.AddRange(collection); }
        public void Clear() { ValidateModification(); _items.Clear(); }
        public bool Contains(T item) => _items.Contains(item);
        public void CopyTo(T[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);
        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
        public int IndexOf(T item) => _items.IndexOf(item);
        public void Insert(int index, T item) { ValidateModification(); _items.Insert(index, item); }
        public bool Remove(T item) { ValidateModification(); return _items.Remove(item); }
        public void RemoveAt(int index) { ValidateModification(); _items.RemoveAt(index); }
    }

    public static class Lists
    {
        public static IList<T> AsReadOnly<T>(IList<T> list) => new ReadOnlyCollection<T>(list);
    }
}
