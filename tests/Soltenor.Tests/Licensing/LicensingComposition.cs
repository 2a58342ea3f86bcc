using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Threading.Tasks;
using LicenseServer;
using Soltenor.Tests.Common;
using Soltenor.Utilities.Network;

namespace Soltenor.Tests.Licensing
{
    /// <summary>
    /// The licensing parts composed by MEF over the program's parts, in a container of their own where
    /// the network factory is the loopback one below (the other tests keep the program's), with the
    /// server root set to the refusing licence server stand-in on 127.0.0.1.
    /// </summary>
    public sealed class LicensingComposition : IDisposable
    {
        public RefusingLicenseServer Server { get; } = RefusingLicenseServer.OnFreePort();
        public CompositionContainer Container { get; }

        public LicensingComposition()
        {
            Urls.Root = Server.Root;
            LoopbackNetworkFactory.Real = ProgramComposition.Instance.Get<INetworkFactory>();
            var networkFactory = AttributedModelServices.GetContractName(typeof(INetworkFactory));
            Container = ProgramComposition.NewContainer(p => p.ExportDefinitions.All(e => e.ContractName != networkFactory), typeof(LoopbackNetworkFactory));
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
