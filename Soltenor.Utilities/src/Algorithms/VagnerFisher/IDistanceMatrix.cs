/*
 * An indexable grid of integer distances, read and written by row and column.
 */
namespace Soltenor.Utilities.Algorithms.VagnerFisher
{
    internal interface IDistanceMatrix
    {
        int this[int i, int j] { get; set; }
    }
}
