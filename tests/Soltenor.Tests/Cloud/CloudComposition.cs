using System;
using System.IO;
using System.Linq;
using CloudServer;
using Soltenor.CloudIntegration;
using Soltenor.CloudIntegration.Provider;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Tests.Common;
using Soltenor.Utilities.Network;

namespace Soltenor.Tests.Cloud
{
    /// <summary>
    /// The cloud providers as the program's CloudProviderFactory gives them and the program's cloud
    /// saver, in a container of their own over the program's parts, with the server root set to the
    /// cloud stand-in on 127.0.0.1, which serves a copy of data/cloud.
    /// </summary>
    public sealed class CloudComposition : ScopedComposition
    {
        public CloudStandInServer Server { get; }
        public ICloudProviderFactory Factory { get; }

        public CloudComposition() : base("cloud")
        {
            Server = CloudStandInServer.OnFreePort(Folder);
            Urls.Root = Server.Root;
            Factory = Get<ICloudProviderFactory>();
        }

        /// <summary>Loads a file with the streamer of the storage the program picks for its path.</summary>
        public IBlFile Load(string path)
        {
            using (var stream = File.OpenRead(path))
                return ProgramComposition.Streamer(Container, path).LoadBlFile(stream, path);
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

        public override void Dispose()
        {
            foreach (CloudType type in Enum.GetValues(typeof(CloudType)))
                foreach (var project in new[] { "Demo", "Other", "demo" })
                {
                    var local = Path.Combine(Factory.Create(type).CloudFolder, project);
                    if (Directory.Exists(local)) Directory.Delete(local, true);
                }
            Server.Dispose();
            base.Dispose();
        }
    }
}
