/*
 * Unit edit costs: equal tokens replace for free, and every other replace, insert or remove costs
 * 1.
 */
namespace Soltenor.Utilities.Algorithms.FuzzyMatching
{
  internal class DefaultCostCalculator<T> : ICostCalculator<T>
  {
    /// <summary>
    /// One shared instance per T, since the constructor is private.
    /// </summary>
    internal static readonly DefaultCostCalculator<T> Instance = new DefaultCostCalculator<T>();

    private DefaultCostCalculator() { }

    public int Replace(T first, T second)
    {
      return Equals(first, second) ? 0 : 1;
    }

    public int Remove(T token)
    {
      return 1;
    }

    public int Insert(T token)
    {
      return 1;
    }
  }
}
