/*
 * Sparse distance table that stores only the cells it touches, keyed by one long built from row
 * and column. A cell that was never written reads as int.MaxValue / 2, and reading it also stores
 * that value.
 */
using System.Collections.Generic;

namespace Soltenor.Utilities.Algorithms.VagnerFisher
{
    /// <summary>
    /// The lazy distance matrix.
    /// </summary>
    internal class LazyDistanceMatrix : IDistanceMatrix
    {
        private readonly Dictionary<long, int> _items;

        public LazyDistanceMatrix()
        {
            _items = new Dictionary<long, int>();
        }
        
        /// <inheritdoc />
        public int this[int i, int j]
        {
            // use long with a big prime multiplier to avoid key collisions
            get
            {
                // The key is i * 2147483647 + j, so each (i, j) gets its own key when j is
                // non-negative and below 2147483647. For example, (1, 5) gives 2147483652.
                long itemKey = i * 2147483647L + j;
                // int.MaxValue / 2 is 1073741823, so the sum of two unset cells is 2147483646,
                // which still fits in an int.
                if (!_items.ContainsKey(itemKey))
                {
                    // Default known value
                    _items.Add(itemKey, int.MaxValue / 2);
                }                

                return _items[itemKey];
            }
            set
            {
                long itemKey = i * 2147483647L + j;
                if (!_items.ContainsKey(itemKey))
                {
                    _items.Add(itemKey, value);
                }
                else
                {
                    _items[itemKey] = value;
                }
            }
        }
    }
}
