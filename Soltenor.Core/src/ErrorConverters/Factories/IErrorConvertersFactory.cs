/*
 * Builds an IErrorConverter from a ConverterOptions value.
 */
using Soltenor.Core.ErrorConverters.Converters;

namespace Soltenor.Core.ErrorConverters.Factories
{
    public interface IErrorConvertersFactory
    {
        IErrorConverter CreateConverter(ConverterOptions options);
    }
}
