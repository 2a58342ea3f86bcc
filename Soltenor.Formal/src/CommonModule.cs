/*
 * Declares a Prism module exported through MEF whose Initialize does no work when loaded.
 */
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.MefExtensions.Modularity;

namespace Soltenor.Formal
{
    [ModuleExport(typeof(CommonModule))]
    public class CommonModule : IModule
    {
        public void Initialize()
        {
        }
    }
}
