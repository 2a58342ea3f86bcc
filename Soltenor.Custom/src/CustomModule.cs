/*
 * Declares a Prism module that MEF exports for discovery; its initialization does nothing.
 */
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;

namespace Soltenor.Custom
{
    [ModuleExport(typeof(CustomModule))]
    public class CustomModule : IModule
    {
        public void Initialize()
        { }
    }
}
