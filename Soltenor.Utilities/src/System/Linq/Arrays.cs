namespace System.Linq
{
    public static class Arrays<T>
    {
        /// <summary>
        /// Returns <see cref="Arrays{T}"/> value that represent empty collection.
        /// </summary>
        public static T[] Empty
        {
            get { return Instance; }
        }

        /// <summary>
        /// One shared zero-length array per element type; since it has no elements, sharing it
        /// between callers never exposes writes.
        /// </summary>
        private static readonly T[] Instance = new T[0];
    }
}
