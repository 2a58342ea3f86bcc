using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using CloudServer;
using Soltenor.CloudIntegration;
using Soltenor.CloudIntegration.Provider;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Data.Files.Storages.Interfaces;
using Soltenor.Core.Data.Files.Streamers.Interfaces;
using Soltenor.Data.Formats.Xliff;
using Soltenor.Licenses.Services;
using Soltenor.Tests.Common;
using Soltenor.Tests.Core;
using Soltenor.Utilities.Network;

namespace Soltenor.Tests.Cloud
{
    /// <summary>
    /// The cloud providers as the program's CloudProviderFactory gives them and the program's cloud
    /// saver (MEF over the cloud, utilities, Core, licence and formats assemblies; the service
    /// locator is Core's composition), with the server root set to the cloud stand-in on 127.0.0.1,
    /// which serves a copy of data/cloud.
    /// </summary>
    public sealed class CloudComposition : IDisposable
    {
        public CloudStandInServer Server { get; }
        public ICloudProviderFactory Factory { get; }
        public CompositionContainer Container { get; }

        public CloudComposition()
        {
            var folder = Path.Combine(Path.GetTempPath(), "cloud-" + Guid.NewGuid().ToString("N"));
            var data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "cloud");
            foreach (var file in Directory.GetFiles(data, "*", SearchOption.AllDirectories))
            {
                var copy = Path.Combine(folder, file.Substring(data.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }

            Server = CloudStandInServer.OnFreePort(folder);
            Urls.Root = Server.Root;
            _ = CoreComposition.Instance;
            Container = new CompositionContainer(ProgramCatalog.Of(typeof(ICloudProvider), typeof(Urls), typeof(IBlFileService), typeof(ILicenseService), typeof(XliffFileStorage)));
            Factory = Container.GetExportedValue<ICloudProviderFactory>();
        }

        /// <summary>
        /// Loads a file with the streamer of the storage the program picks for its path (the
        /// storage's own Load stops at the licence check, which has no protector here).
        /// </summary>
        public IBlFile Load(string path)
        {
            var type = Container.GetExportedValue<IBlFileStorageFactory>().GetStorage(path).GetType();
            while (!type.IsGenericType)
                type = type.BaseType;
            using (var stream = File.OpenRead(path))
                return ((IBlFileStreamer)Activator.CreateInstance(type.GetGenericArguments()[0])).LoadBlFile(stream, path);
        }

        /// <summary>
        /// The provider for a platform, with the server root pointed at the stand-in again (Urls.Root
        /// is one setting for the whole process).
        /// </summary>
        public ICloudProvider Provider(CloudType type)
        {
            Urls.Root = Server.Root;
            return Factory.Create(type);
        }

        /// <summary>The file the stand-in holds for a platform's document.</summary>
        public string ServerFile(string platform, string project, params string[] path) =>
            Path.Combine(new[] { Server.Folder, platform, project, "en", "de" }.Concat(path).ToArray());

        public void Dispose()
        {
            foreach (CloudType type in Enum.GetValues(typeof(CloudType)))
                foreach (var project in new[] { "Demo", "Other", "demo" })
                {
                    var local = Path.Combine(Factory.Create(type).CloudFolder, project);
                    if (Directory.Exists(local)) Directory.Delete(local, true);
                }
            Container.Dispose();
            Server.Dispose();
            Directory.Delete(Server.Folder, true);
        }
    }
}
