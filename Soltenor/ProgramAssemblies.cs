using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Soltenor
{
    /// <summary>
    /// The program's catalog: the assemblies whose MEF parts the start composes. The check parts come
    /// in the order their report tabs are shown. Kept free of WPF types so a test composes the same list.
    /// </summary>
    public static class ProgramAssemblies
    {
        public static readonly string[] Names =
        {
            "Soltenor", "Soltenor.Utilities", "Soltenor.Core", "Soltenor.Licenses", "Soltenor.API", "Soltenor.Data",
            "Soltenor.CloudIntegration", "Presentation", "Soltenor.DataStorage",
            "Soltenor.Formal", "Soltenor.Terminology", "Soltenor.Spelling", "Soltenor.Grammar", "Soltenor.Consistency", "Soltenor.Custom"
        };

        public static IEnumerable<Assembly> Load() => Names.Select(Assembly.Load);

        /// <summary>The position of an assembly in the catalog (after all others when it is not in it).</summary>
        public static int IndexOf(Assembly assembly)
        {
            var index = Array.IndexOf(Names, assembly.GetName().Name);
            return index < 0 ? Names.Length : index;
        }
    }
}
