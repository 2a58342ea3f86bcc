/*
 * Gives integer edit costs for replacing, removing and inserting abstract characters;
 * contravariance lets a base-type calculator serve derived types.
 */
namespace Soltenor.Utilities.Algorithms.FuzzyMatching
{
    public interface ICostCalculator<in TAbstractChar>
    {
        int Replace(TAbstractChar first, TAbstractChar second);
        int Remove(TAbstractChar c);
        int Insert(TAbstractChar c);
    }
}
