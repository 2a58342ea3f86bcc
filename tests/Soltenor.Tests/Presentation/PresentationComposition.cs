using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using Soltenor.CloudIntegration.Provider;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Infrastructure.Services;
using Soltenor.Data.Formats.Xliff;
using Soltenor.Licenses.Services;
using Soltenor.Presentation.Profiles.Interfaces;
using Soltenor.Presentation.Reports.Builders.Managers.Interfaces;
using Soltenor.Presentation.UI.Services.Interfaces;
using Soltenor.Tests.Common;
using Soltenor.Tests.Core;
using Soltenor.Utilities.Languages;

namespace Soltenor.Tests.Presentation
{
    /// <summary>
    /// The presentation part composed with MEF as the program composes it, over the Core, Utilities,
    /// Licenses, Data and cloud assemblies, taking the types that load here (the service locator is
    /// Core's composition, set once per process). Three services stand in for WPF, which Mono lacks:
    /// the application resources are read from the assemblies' compiled WPF resources (what WPF's
    /// pack loader reads), and the windows and the report manager (whose builders
    /// format segments with WPF colours) are left empty, as the paths tested never reach them.
    /// Each test works in a folder of its own holding copies of data/presentation.
    /// </summary>
    public sealed class PresentationComposition : IDisposable
    {
        public CompositionContainer Container { get; }

        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "presentation-" + Guid.NewGuid().ToString("N"));

        public T Get<T>() => Container.GetExportedValue<T>();

        public PresentationComposition()
        {
            _ = CoreComposition.Instance;
            var types = new[] { typeof(IBlFileService), typeof(ILanguageService), typeof(IProfileService), typeof(XliffFileStorage), typeof(ILicenseService), typeof(ICloudProviderFactory) }
                .SelectMany(t => LoadableTypes(t.Assembly))
                .Where(t => t.Name != "ApplicationResourceService").ToArray();
            Container = new CompositionContainer(new TypeCatalog(types));
            var batch = new CompositionBatch();
            batch.AddExportedValue<IApplicationResourceService>(new CompiledResources());
            batch.AddExportedValue<IWindowViewService>(null);
            batch.AddExportedValue<ICommonReportManager>(null);
            Container.Compose(batch);
            var data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "presentation");
            Directory.CreateDirectory(Folder);
            foreach (var file in Directory.GetFiles(data))
                File.Copy(file, PathOf(Path.GetFileName(file)));
        }

        public string PathOf(string name) => Path.Combine(Folder, name);

        // Types whose members name assemblies Mono lacks (the WPF views and controls) are left out;
        // their exports and imports are read here, where Mono first resolves the member types.
        private static Type[] LoadableTypes(Assembly assembly)
        {
            return ProgramCatalog.LoadableTypes(assembly).Where(t =>
            {
                try
                {
                    return new TypeCatalog(t).Parts.All(p => p.ExportDefinitions.Count() + p.ImportDefinitions.Count() >= 0);
                }
                catch (Exception)
                {
                    return false;
                }
            }).ToArray();
        }

        public void Dispose()
        {
            Container.Dispose();
            Directory.Delete(Folder, true);
        }

        private sealed class CompiledResources : IApplicationResourceService
        {
            public Stream GetStartupProfile() => Read(typeof(IProfileService).Assembly, "profiles/startup.vprofile");

            public Stream GetCultureSettings() => Read(typeof(IApplicationResourceService).Assembly, "appsettings/culturesettings.vprofile");

            private static Stream Read(Assembly assembly, string name) => new ResourceManager(assembly.GetName().Name + ".g", assembly).GetStream(name);
        }
    }
}
