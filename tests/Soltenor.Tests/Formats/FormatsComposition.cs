using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using Soltenor.CloudIntegration.Provider;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Data.Files.Storages.Interfaces;
using Soltenor.Core.Data.Files.Streamers.Interfaces;
using Soltenor.Data.Formats.Xliff;
using Soltenor.Licenses.Services;
using Soltenor.Tests.Core;
using Soltenor.Utilities.Languages;

namespace Soltenor.Tests.Formats
{
    /// <summary>
    /// The file formats as the program finds them: MEF over the Core, Utilities, Licenses and Data
    /// assemblies and the cloud integration that saving joins in (the service locator is Core's composition, set once per process). Each test works
    /// on copies of data/formats in a folder of its own.
    /// </summary>
    public sealed class FormatsComposition : IDisposable
    {
        public CompositionContainer Container { get; }
        public ILanguageService Languages => CoreComposition.Instance.Get<ILanguageService>();
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "formats-" + Guid.NewGuid().ToString("N"));

        public FormatsComposition()
        {
            _ = CoreComposition.Instance;
            var types = new[] { typeof(IBlFileService), typeof(ILanguageService), typeof(ILicenseService), typeof(ICloudProviderFactory), typeof(XliffFileStorage) }
                .SelectMany(t => LoadableTypes(t.Assembly)).ToArray();
            Container = new CompositionContainer(new TypeCatalog(types));
            var data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "formats");
            foreach (var file in Directory.GetFiles(data, "*", SearchOption.AllDirectories))
            {
                var copy = Path.Combine(Folder, file.Substring(data.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
        }

        public string PathOf(string name) => Path.Combine(Folder, name);

        public IBlFileStorage Storage(string path) => Container.GetExportedValue<IBlFileStorageFactory>().GetStorage(path);

        /// <summary>
        /// The streamer the storage for this file makes (BlFileStorage&lt;TStreamer&gt; news one up).
        /// </summary>
        public IBlFileStreamer Streamer(string path)
        {
            var type = Storage(path).GetType();
            while (!type.IsGenericType)
                type = type.BaseType;
            return (IBlFileStreamer)Activator.CreateInstance(type.GetGenericArguments()[0]);
        }

        // Types whose members name assemblies Mono lacks (WPF views) are left out.
        private static Type[] LoadableTypes(Assembly assembly)
        {
            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            return types.Where(t =>
            {
                try { new TypeCatalog(t).Parts.ToList(); return true; }
                catch (TypeLoadException) { return false; }
                catch (FileNotFoundException) { return false; }
            }).ToArray();
        }

        public void Dispose()
        {
            Container.Dispose();
            Directory.Delete(Folder, true);
        }
    }
}
