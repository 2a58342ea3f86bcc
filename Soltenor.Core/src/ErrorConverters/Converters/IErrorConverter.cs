/*
 * Takes a GrammarError and returns a converted GrammarError.
 */
using Soltenor.Core.Checking.Errors;

namespace Soltenor.Core.ErrorConverters.Converters
{
    public interface IErrorConverter
    {
        GrammarError Convert(GrammarError error);
    }
}
