/*
 * Pass-through IErrorConverter: each error comes back unchanged, through one lazily created shared
 * instance.
 */
using Soltenor.Core.Checking.Errors;

namespace Soltenor.Core.ErrorConverters.Converters
{
    class EmptyConverter : IErrorConverter
    {
        private static IErrorConverter _instance;
        public static IErrorConverter Instance => _instance ?? (_instance = new EmptyConverter());

        private EmptyConverter()
        {
        }

        public GrammarError Convert(GrammarError error)
        {
            return error;
        }


    }
}
