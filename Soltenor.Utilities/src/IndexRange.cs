/*
 * Holds a span of text as a start offset and a length, built directly from a regex Capture and
 * compared by both fields.
 */
using System;
using System.Text.RegularExpressions;

namespace Soltenor.Utilities
{
    public struct IndexRange : IEquatable<IndexRange>
    {
        public readonly int Offset;
        public readonly int Length;

        /// <summary>
        /// This is one past the last index. A capture at 5 of length 3 gives 8, which ToString
        /// shows as "[5, 8] (3)".
        /// </summary>
        public int EndOffset
        {
            get { return Offset + Length; }
        }

        public IndexRange(int offset, int length)
        {
            Offset = offset;
            Length = length;
        }

        public static IndexRange FromCapture(Capture capture)
        {
            return new IndexRange(capture.Index, capture.Length);
        }

        public bool Equals(IndexRange other)
        {
            return Offset == other.Offset && Length == other.Length;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is IndexRange && Equals((IndexRange)obj);
        }

        public override int GetHashCode()
        {
            // The multiplication can overflow for large offsets, and unchecked lets it wrap
            // instead of throwing in checked builds.
            unchecked
            {
                return (Offset * 397) ^ Length;
            }
        }

        public override string ToString()
        {
            return string.Format("[{0}, {1}] ({2})", Offset, EndOffset, Length);
        }
    }
}
