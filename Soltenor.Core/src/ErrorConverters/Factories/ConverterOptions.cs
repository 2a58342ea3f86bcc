/*
 * Options for choosing an error converter; only the target language is carried.
 */
using System.ComponentModel.Composition.Hosting;
using Soltenor.Utilities.Languages;

namespace Soltenor.Core.ErrorConverters.Factories
{
    public class ConverterOptions
    {
        public Language TargetLanguage { get; set; }
    }
}
