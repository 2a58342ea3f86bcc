/*
 * Exposes an IModule to Prism's MEF module discovery, but its Initialize does nothing when loaded.
 */
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;

namespace Soltenor.Consistency {

	[ModuleExport(typeof(ConsistencyModule))]
	public class ConsistencyModule : IModule {
		public void Initialize() {
		}
	}
}
