/*
 * Picks an IErrorConverter: the Russian grammar converter when the target language id is 25 and
 * IsWordNewerThan2010 is false, otherwise the pass-through converter. Both are shared single
 * instances.
 */
using System.ComponentModel.Composition;
using Soltenor.Core.ErrorConverters.Converters;
using Soltenor.Utilities.Enviroments;

namespace Soltenor.Core.ErrorConverters.Factories
{
    [Export(typeof(IErrorConvertersFactory))]
    class ErrorConvertersFactory : IErrorConvertersFactory
    {

        [ImportingConstructor]
        public ErrorConvertersFactory(IEnviromentUtility enviromentUtility)
        {
            _enviromentUtility = enviromentUtility;
        }

        private const int RussianLanguageId = 25;

        private readonly IEnviromentUtility _enviromentUtility;

        public IErrorConverter CreateConverter(ConverterOptions options)
        {
            // options and its TargetLanguage must be non-null. For example, id 25 with
            // IsWordNewerThan2010 true still gives the pass-through converter.
            bool needConvertGrammarErrors = options.TargetLanguage.Id == RussianLanguageId && !_enviromentUtility.IsWordNewerThan2010;
            if (!needConvertGrammarErrors)
            {
                return EmptyConverter.Instance;
            }

            return RussianGrammarConverter.Instance;
        }
    }
}
