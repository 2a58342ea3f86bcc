/*
 * Exports a Prism module through MEF whose Initialize step does no work when loaded.
 */
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;

namespace Soltenor.Grammar
{
    [ModuleExport(typeof(GrammarModule))]
    public class GrammarModule : IModule
    {
        public void Initialize()
        {
        }
    }
}
