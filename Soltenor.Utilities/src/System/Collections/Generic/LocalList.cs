using System.Collections.ObjectModel;
using System.Linq;

namespace System.Collections.Generic
{
    /// <summary>
    /// This non-allocating structure is list (not mutable stack!) that will be as a part of compiler's stack instead of the heap.
    /// The only case in which we will loose big part of its efficiency is when we will cast it into <see cref="IList{T}"/>.
    /// At that point it won't probably be opimized by JIT to live in the stack / registers.
    /// Because of that it is crucial to hold and use it with the exact type <see cref="LocalList{T}"/> instead of any other interface / base type.
    /// </summary>
    public struct LocalList<T> : IList<T>
    {
        #region FIELDS DEFINITIONS ///////////////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Null for a default-constructed struct; every read goes through Items so it behaves like
        /// an empty array.
        /// </summary>
        private T[] _realItems;
        private int _size;

        #endregion ///////////////////////////////////////////////////////////////////////////////////////////////////

        #region PROPERTIES ///////////////////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Copying the struct copies this array reference, so two copies share element storage but
        /// keep separate sizes.
        /// </summary>
        private T[] Items
        {
            get { return _realItems ?? Arrays<T>.Empty; }
            set { _realItems = value; }
        }

        public int Capacity
        {
            get { return Items.Length; }
            set
            {
                // Shrinking below the current count would drop elements, so it is rejected.
                if (value < _size)
                    throw new ArgumentOutOfRangeException("value");

                if (value == Items.Length)
                    return;

                // A capacity of zero reuses the shared empty array instead of allocating.
                if (value > 0)
                {
                    T[] array = new T[value];
                    if (_size > 0) Array.Copy(Items, 0, array, 0, _size);
                    Items = array;
                }
                else
                {
                    Items = Arrays<T>.Empty;
                }
            }
        }

        /// <summary>
        /// Gets the number of elements actually contained in the collection.
        /// </summary>
        public int Count
        {
            get { return _size; }
        }

        /// <summary>
        /// Returns <see langword="false"/>; <see cref="LocalList{T}"/> is mutable.
        /// </summary>
        public bool IsReadOnly
        {
            get { return false; }
        }

        #endregion ///////////////////////////////////////////////////////////////////////////////////////////////////

        #region CONSTRUCTORS /////////////////////////////////////////////////////////////////////////////////////////
        
        public LocalList(int capacity) : this()
        {
            if (capacity < 0) throw new ArgumentOutOfRangeException("capacity");
            Items = capacity == 0 ? Arrays<T>.Empty : new T[capacity];
        }

        public LocalList(IEnumerable<T> source) : this()
        {
            if (source == null)
                throw new ArgumentNullException("source");

            // A collection of known size is copied in one step; other sequences grow through Add.
            var casted = source as ICollection<T>;
            if (casted != null)
            {
                var count = casted.Count;
                if (count == 0)
                    return;

                Items = new T[count];
                casted.CopyTo(Items, 0);
                _size = count;
            }
            else
            {
                _size = 0;
                Items = Arrays<T>.Empty;
                foreach (var item in source)
                {
                    Add(item);
                }
            }
        }
        #endregion ///////////////////////////////////////////////////////////////////////////////////////////////////

        #region INTERFACE: IList<T> //////////////////////////////////////////////////////////////////////////////////

        public void InsertRange(int index, IEnumerable<T> collection)
        {
            if (collection == null)
                throw new ArgumentNullException("collection");
            // The unsigned cast rejects negative indexes and those past the end with one
            // comparison; index equal to the count appends.
            if ((uint)index > (uint)_size)
                throw new ArgumentOutOfRangeException("index");

            var casted = collection as ICollection<T>;
            if (casted != null)
            {
                var count = casted.Count;
                if (count > 0)
                {
                    // Capacity is ensured before shifting, because the shift writes past the
                    // current count.
                    this.EnsureCapacity(this._size + count);
                    if (index < this._size)
                    {
                        Array.Copy(this.Items, index, this.Items, index + count, this._size - index);
                    }
                    // The source is copied into a temporary array first, so a collection that
                    // overlaps this storage is not read after being shifted.
                    var temp = new T[count];
                    casted.CopyTo(temp, 0);
                    temp.CopyTo(this.Items, index);
                    this._size += count;
                }
            }
            else
            {
                foreach (var item in collection)
                {
                    // Incrementing the index keeps the inserted items in source order.
                    this.Insert(index++, item);
                }
            }
        }

        /// <summary>
        /// Gets the index of provided value. It works like a standard <see cref="List{T}"/> does.
        /// See: http://msdn.microsoft.com/en-us/library/y52x03h2(v=vs.110).aspx
        /// </summary>
        /// <param name="item">The item which index we want to obtain.</param>
        public int IndexOf(T item)
        {
            // Only the first _size slots are searched, so cleared slots past the count never
            // match.
            return Array.IndexOf(Items, item, 0, _size);
        }

        public void Insert(int index, T item)
        {
            if ((uint)index > (uint)this._size)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            if (this._size == this.Items.Length)
            {
                this.EnsureCapacity(this._size + 1);
            }
            if (index < this._size)
            {
                Array.Copy(this.Items, index, this.Items, index + 1, this._size - index);
            }
            this.Items[index] = item;
            this._size++;
        }

        public void RemoveAt(int index)
        {
            if ((uint)index >= (uint)this._size)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            // The count drops first, so _size then indexes the last occupied slot that is cleared
            // below.
            this._size--;
            if (index < this._size)
            {
                Array.Copy(this.Items, index + 1, this.Items, index, this._size - index);
            }
            // Clearing the vacated slot drops the reference so the removed item can be collected.
            this.Items[this._size] = default(T);
        }
        
        /// <summary>
        /// Gets or sets the element at the specified index.
        /// </summary>
        public T this[int index]
        {
            get
            {
                // Only the upper bound is checked here; a negative index fails on the array access
                // instead.
                if (index >= _size)
                {
                    throw new ArgumentOutOfRangeException();
                }
                return Items[index];
            }
            set
            {
                if (index >= _size)
                {
                    throw new ArgumentOutOfRangeException();
                }
                Items[index] = value;
            }
        }

        #endregion ///////////////////////////////////////////////////////////////////////////////////////////////////

        #region INTERFACE: ICollection<T> ////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Adds an object to the end of the list.
        /// </summary>
        /// <param name="item">The object to be added to the end of the list. The value can be null for reference types.</param>
        public void Add(T item)
        {
            // Capacity grows only when full, doubling as EnsureCapacity does, so repeated adds
            // cost amortized constant time.
            if (_size == Items.Length)
                EnsureCapacity(_size + 1);
            Items[_size++] = item;
        }

        /// <summary>
        /// Removes all elements from the list.
        /// </summary>
        public void Clear()
        {
            if (_size > 0)
            {
                // Only used slots are cleared; the array keeps its capacity for reuse.
                Array.Clear(Items, 0, _size);
                _size = 0;
            }
        }

        /// <summary>
        /// Determines whether an element is in the list.
        /// </summary>
        public bool Contains(T item)
        {
            // A null item is matched by a null test, skipping the comparer.
            if (item == null)
            {
                for (var i = 0; i < _size; i++)
                {
                    if (Items[i] == null)
                        return true;
                }
                return false;
            }
            else
            {
                var comparer = EqualityComparer<T>.Default;
                for (var i = 0; i < _size; i++)
                {
                    if (comparer.Equals(Items[i], item))
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Copies the entire list to a compatible one-dimensional array, starting at the specified index of the target array.
        /// </summary>
        public void CopyTo(T[] array, int arrayIndex)
        {
            Array.Copy(Items, 0, array, arrayIndex, _size);
        }

        /// <summary>
        /// Copies the entire list to a compatible one-dimensional array, starting at the beginning of the target array.
        /// </summary>
        public void CopyTo(T[] array)
        {
            this.CopyTo(array, 0);
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the list.
        /// </summary>
        /// <param name="item">The object to remove from the list. The value can be null for reference types.</param>
        public bool Remove(T item)
        {
            var index = IndexOf(item);
            if (index < 0)
                return false;
            RemoveAt(index);
            return true;
        }

        /// <summary>
        /// Returns an enumerator that iterates through the list.
        /// </summary>
        public Enumerator GetEnumerator()
        {
            // The enumerator captures the array and count at this moment; later adds are not seen
            // by it.
            return new Enumerator(Items, _size);
        }
        // <summary>
        // Returns an enumerator that iterates through the list.
        // </summary>
        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            // Going through the interface boxes the struct enumerator.
            return GetEnumerator();
        }
        
        // <summary>
        // Returns an enumerator that iterates through the list.
        // </summary>
        Collections.IEnumerator Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public struct Enumerator : IEnumerator<T>
        {
            private readonly int _size;
            private readonly T[] _items;
            private int _index;

            public Enumerator(T[] items, int size) : this()
            {
                _items = items;
                _size = size;
                _index = 0;
                Current = default(T);
            }

            public bool MoveNext()
            {
                var localIndex = _index;

                // The unsigned compare also stops a negative index, ending enumeration.
                if ((uint)localIndex >= (uint)_size)
                    return false;

                Current = _items[localIndex];
                _index = localIndex + 1;

                return true;
            }

            public void Reset()
            {
                _index = 0;
                Current = default(T);
            }

            public T Current { get; private set; }

            Object Collections.IEnumerator.Current
            {
                get { return Current; }
            }

            public void Dispose()
            {
            }
        }

        #endregion ///////////////////////////////////////////////////////////////////////////////////////////////////

        #region COLLECTIONS UTILITIES ////////////////////////////////////////////////////////////////////////////////

        public ReadOnlyCollection<T> AsReadOnly()
        {
            // The read-only view wraps a copy, so later changes to this list are not reflected.
            return new ReadOnlyCollection<T>(ToArray());
        }

        public void AddRange(IEnumerable<T> collection)
        {
            InsertRange(_size, collection);
        }
        
        /// <summary>
        /// Grows to twice the current capacity with at least 4 slots, capped, but never below min.
        /// Example: capacity 4 and min 5 gives 8; capacity 0 and min 10 gives 10.
        /// </summary>
        private void EnsureCapacity(int min)
        {
            if (Items.Length >= min)
                return;

            const int testMaxValue = 2146435071;
            var newCapacity = Math.Max(Items.Length*2, 4);

            // Doubling a large capacity may overflow to a negative value; the unsigned compare
            // catches that too and clamps to the cap.
            if ((uint) newCapacity > testMaxValue)
                newCapacity = testMaxValue;

            Capacity = Math.Max(newCapacity, min);
        }

        public TOutput[] ConvertAll<TOutput>(Func<T, TOutput> converter)
        {
            if (converter == null)
            {
                throw new ArgumentNullException("converter");
            }
            if (_size == 0)
                return Arrays<TOutput>.Empty;

            var array = new TOutput[_size];
            for (var i = 0; i < _size; i++)
            {
                array[i] = converter(Items[i]);
            }
            return array;
        }

        public T[] ToArray()
        {
            if (_size == 0)
                return Arrays<T>.Empty;
            var array = new T[_size];
            this.CopyTo(array, 0);
            return array;
        }

        #endregion ///////////////////////////////////////////////////////////////////////////////////////////////////
    }
}
