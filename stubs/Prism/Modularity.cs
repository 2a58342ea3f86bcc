// Stand-in for Prism 4 modules: IModule (Microsoft.Practices.Prism.Modularity) and the MEF
// module export (Microsoft.Practices.Prism.MefExtensions.Modularity).
using System;
using System.ComponentModel.Composition;

namespace Microsoft.Practices.Prism.Modularity
{
    public interface IModule
    {
        void Initialize();
    }
}

namespace Microsoft.Practices.Prism.MefExtensions.Modularity
{
    using Microsoft.Practices.Prism.Modularity;

    public interface IModuleExport
    {
        string ModuleName { get; }
        Type ModuleType { get; }
    }

    /// <summary>Exports the class under the IModule contract, with its name and type as metadata.</summary>
    [MetadataAttribute, AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ModuleExportAttribute : ExportAttribute, IModuleExport
    {
        public ModuleExportAttribute(Type moduleType) : base(typeof(IModule))
        {
            ModuleType = moduleType ?? throw new ArgumentNullException(nameof(moduleType));
            ModuleName = moduleType.Name;
        }

        public string ModuleName { get; private set; }
        public Type ModuleType { get; private set; }
    }
}
