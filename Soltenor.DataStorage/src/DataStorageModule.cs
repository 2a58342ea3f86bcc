/*
 * Exports a Prism module through MEF so it can be discovered and loaded; initialization does
 * nothing.
 */
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
namespace Soltenor.DataStorage
{
    [ModuleExport(typeof(DataStorageModule))]
    public class DataStorageModule : IModule
    {
        /// <summary>
        /// Prism calls this when the module loads; being empty, loading has no side effects.
        /// </summary>
        public void Initialize()
        {

        }
    }
}
