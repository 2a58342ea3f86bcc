using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Threading.Tasks;
using LicenseServer;
using Soltenor.API.Licenses;
using Soltenor.Core.Licensing;
using Soltenor.Licenses.Services;
using Soltenor.Tests.Common;
using Soltenor.Utilities.Network;

namespace Soltenor.Tests.Licensing
{
    /// <summary>
    /// The licensing parts composed by MEF over the program's assemblies, with the server root set
    /// to the refusing licence server stand-in on 127.0.0.1.
    /// </summary>
    public sealed class LicensingComposition : IDisposable
    {
        public RefusingLicenseServer Server { get; } = RefusingLicenseServer.OnFreePort();
        public CompositionContainer Container { get; }

        public LicensingComposition()
        {
            Urls.Root = Server.Root;
            var program = ProgramCatalog.Of(typeof(INetworkFactory), typeof(ILicenseService), typeof(ILicenseApi), typeof(ILicenseSessionService));
            LoopbackNetworkFactory.Real = new CompositionContainer(program).GetExportedValue<INetworkFactory>();
            var networkFactory = AttributedModelServices.GetContractName(typeof(INetworkFactory));
            Container = new CompositionContainer(new AggregateCatalog(
                program.Filter(p => p.ExportDefinitions.All(e => e.ContractName != networkFactory)),
                new TypeCatalog(typeof(LoopbackNetworkFactory))));
        }

        public void Dispose()
        {
            Container.Dispose();
            Server.Dispose();
        }

        /// <summary>
        /// The program's own network managers, except for the network check: that asks Windows'
        /// network list manager over COM, which aborts the Mono runtime. The stand-in on
        /// 127.0.0.1 is always reachable.
        /// </summary>
        [Export(typeof(INetworkFactory))]
        private class LoopbackNetworkFactory : INetworkFactory
        {
            public static INetworkFactory Real;

            public INetworkManager Create() => new LoopbackNetworkManager(Real.Create());
        }

        private class LoopbackNetworkManager : INetworkManager
        {
            private readonly INetworkManager _manager;

            public LoopbackNetworkManager(INetworkManager manager) { _manager = manager; }

            public bool IsNetworkAvailable() => true;
            public K Send<T, K>(string uri, T data) where T : class where K : class => _manager.Send<T, K>(uri, data);
            public K SendEncrypted<T, K>(string uri, T data) where T : class where K : class => _manager.SendEncrypted<T, K>(uri, data);
            public K SendEncryptedSync<T, K>(string uri, T data) where T : class where K : class => _manager.SendEncryptedSync<T, K>(uri, data);
            public Task<byte[]> DownloadData(string uri) => _manager.DownloadData(uri);
            public void Dispose() => _manager.Dispose();
        }
    }
}
