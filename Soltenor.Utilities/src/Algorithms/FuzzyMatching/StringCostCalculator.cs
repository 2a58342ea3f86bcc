/*
 * Edit costs for string tokens: inserting or removing a token costs its length.
 */
using Soltenor.Utilities.Algorithms.VagnerFisher;
using System;

namespace Soltenor.Utilities.Algorithms.FuzzyMatching
{
  public class StringCostCalculator : ICostCalculator<string>
  {
    public int Replace(string first, string second)
    {
      var a = first;
      var b = second;

      if (a == b)
        return 0;

      var vf = new VagnerFisherDiff<char>(a, b);
      var commonStartChars = GetCommonStartChars(first, second);
      // The character edit distance is divided by 1.5 for each shared leading character, then
      // floored and increased by 1, so unequal strings always cost at least 1. Example: cat to cap
      // has distance 1 and prefix 2, giving floor(1/2.25)+1 = 1; cat to dog gives 3+1 = 4.
      return (int) (Math.Floor(vf.Distance / Math.Pow(1.5, commonStartChars)) + 1);
    }

    private static int GetCommonStartChars(string first, string second)
    {
      var i = 0;
      while (i < first.Length && i < second.Length && first[i] == second[i])
        i++;
      return i;
    }

    public int Remove(string token)
    {
      return token.Length;
    }

    public int Insert(string token)
    {
      return token.Length;
    }
  }
}
