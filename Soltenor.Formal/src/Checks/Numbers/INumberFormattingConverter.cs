/*
 * Declares a converter that maps one number string to another string.
 */
using System.ComponentModel.Composition;

namespace Soltenor.Formal.Checks.Numbers
{
    public interface INumberFormattingConverter
    {
        string Apply(string number);
    }
}
