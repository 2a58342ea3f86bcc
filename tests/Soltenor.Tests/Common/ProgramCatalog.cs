using System;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Reflection;

namespace Soltenor.Tests.Common
{
    /// <summary>
    /// The program's MEF catalog over its assemblies, as the start composes it, taking the types that
    /// load under Mono (those naming assemblies Mono lacks, such as System.Data.Entity.Design, are left out,
    /// and the parts whose exported or imported members name WPF types, which Mono resolves when the
    /// definitions are read).
    /// </summary>
    public static class ProgramCatalog
    {
        public static ComposablePartCatalog Of(params Type[] typesOfAssemblies)
        {
            return new TypeCatalog(typesOfAssemblies.Select(t => t.Assembly).Distinct().SelectMany(LoadableTypes));
        }

        public static Type[] LoadableTypes(Assembly assembly)
        {
            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
            return types.Where(t =>
            {
                try { new TypeCatalog(t).Parts.SelectMany(p => p.ExportDefinitions.Cast<object>().Concat(p.ImportDefinitions)).ToList(); return true; }
                catch (Exception) { return false; }
            }).ToArray();
        }
    }
}
