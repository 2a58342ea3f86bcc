using System;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using Soltenor.Utilities.Languages;

namespace Soltenor.Tests.Utilities
{
    /// <summary>
    /// The Utilities assembly composed with MEF as the program composes it, over the types that
    /// load under Mono (those naming assemblies Mono lacks are left out).
    /// </summary>
    internal static class UtilitiesComposition
    {
        private static readonly CompositionContainer Container = new CompositionContainer(new TypeCatalog(
            typeof(ILanguageService).Assembly.GetTypes().Where(t =>
            {
                try { new TypeCatalog(t).Parts.ToList(); return true; }
                catch (TypeLoadException) { return false; }
                catch (System.IO.FileNotFoundException) { return false; }
            })));

        public static T Get<T>() => Container.GetExportedValue<T>();
    }
}
