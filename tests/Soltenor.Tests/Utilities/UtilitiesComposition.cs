using System.ComponentModel.Composition.Hosting;
using Soltenor.Tests.Common;
using Soltenor.Utilities.Languages;

namespace Soltenor.Tests.Utilities
{
    /// <summary>
    /// The Utilities assembly composed with MEF as the program composes it, over the types that
    /// load under Mono (those naming assemblies Mono lacks are left out).
    /// </summary>
    internal static class UtilitiesComposition
    {
        private static readonly CompositionContainer Container = new CompositionContainer(ProgramCatalog.Of(typeof(ILanguageService)));

        public static T Get<T>() => Container.GetExportedValue<T>();
    }
}
