/*
 * Fixed-size distance table backed by a height-by-width int array. Unset cells read as 0, unlike
 * the lazy table, and indices outside the bounds throw IndexOutOfRangeException.
 */
namespace Soltenor.Utilities.Algorithms.VagnerFisher
{
    /// <summary>
    /// The naive distance matrix.
    /// </summary>
    internal class NaiveDistanceMatrix : IDistanceMatrix
    {
        private readonly int[,] _items;

        public NaiveDistanceMatrix(int height, int width)
        {
            _items = new int[height, width];
        }

        /// <inheritdoc />
        public int this[int i, int j]
        {
            get
            {
                return _items[i, j];
            }
            set
            {
                _items[i, j] = value;
            }
        }
    }
}
