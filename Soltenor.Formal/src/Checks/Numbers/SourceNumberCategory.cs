/*
 * Lists the categories a source number can fall into, from Plain through Decimal.
 */
using System.ComponentModel.Composition;

using Soltenor.Utilities.Regexes;

namespace Soltenor.Formal.Checks.Numbers
{
    internal enum SourceNumberCategory
    {
        Plain,
        Number,
        Year,
        Code,
        Formatted,
        Decimal
    }
}
