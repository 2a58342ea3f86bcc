/*
 * Include is true when charSet.Start lies inclusively within any listed range, so Start 15 matches
 * range 10 to 20; Finish is ignored, and an empty list gives false.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.AppSettings.Models;

namespace Soltenor.Core.Extensions
{
    public static class AlphabetListExtensions
    {
        public static bool Include(this List<AlphabetCharSet> list, AlphabetCharSet charSet)
        {
            return list.Any(x => x.Start <= charSet.Start && charSet.Start <= x.Finish);
        }
    }
}
