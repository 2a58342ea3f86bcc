using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CommonServiceLocator;
using Soltenor.Core.AppSettings.Implementations;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Messaging;
using Soltenor.Core.Segments;
using Soltenor.Core.Tasks;
using Soltenor.Core.Tasks.TaskProgress;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;
using Soltenor.Presentation.Projects;
using Soltenor.Presentation.Projects.Services.Interfaces;
using Soltenor.Terminology;
using Soltenor.Tests.Common;
using Soltenor.Tests.Core;

namespace Soltenor.Tests.Terminology
{
    /// <summary>
    /// Terminology (002), its word-forms storage (009), Presentation, Licenses and CloudIntegration
    /// composed with MEF over the Core composition, with the Core services that gather parts of
    /// those assemblies, as the program composes them all in one. The service locator is set over
    /// this container while a test runs (the settings read their paths through it).
    /// </summary>
    public sealed class TerminologyComposition
    {
        public static readonly TerminologyComposition Instance = new TerminologyComposition();

        public CompositionContainer Container { get; }

        private readonly IServiceLocator _locator;

        public T Get<T>() => Container.GetExportedValue<T>();

        private TerminologyComposition()
        {
            var coreNames = new[] { "CheckFactoryCreator", "BlFileService", "BlFileSaverFactory", "CloudBlFileSaver" };
            var core = typeof(ICheckFactoryCreator).Assembly.GetTypes().Where(t => coreNames.Contains(t.Name));
            var types = new[] { typeof(TerminologyPart).Assembly, Assembly.Load("Soltenor.DataStorage"), Assembly.Load("Presentation"),
                    Assembly.Load("Soltenor.Licenses"), Assembly.Load("Soltenor.CloudIntegration") }
                .SelectMany(ProgramCatalog.LoadableTypes).Where(Composable).Where(t => t.Name != "CommonSettings")
                .Concat(core).Concat(new[] { typeof(NoProject), typeof(Common) }).ToArray();
            Container = new CompositionContainer(new TypeCatalog(types), CoreComposition.Instance.Container);
            _locator = new Locator(Container);
        }

        /// <summary>
        /// Points the service locator at this container, as the program's one container serves it,
        /// until the result is disposed (other compositions set it over theirs).
        /// </summary>
        public IDisposable Activate()
        {
            var previous = ServiceLocator.IsLocationProviderSet ? ServiceLocator.Current : null;
            ServiceLocator.SetLocatorProvider(() => _locator);
            return new Restore(previous);
        }

        private sealed class Restore : IDisposable
        {
            private readonly IServiceLocator _previous;

            public Restore(IServiceLocator previous) { _previous = previous; }

            public void Dispose()
            {
                if (_previous != null) ServiceLocator.SetLocatorProvider(() => _previous);
            }
        }

        // Parts whose exported or imported members name WPF types (view models holding WPF
        // collection views, windows) are left out, as WPF is not here.
        private static bool Composable(Type type)
        {
            try { return new TypeCatalog(type).Parts.All(p => p.ExportDefinitions.Any() | p.ImportDefinitions.Any() | true); }
            catch (TypeLoadException) { return false; }
            catch (FileNotFoundException) { return false; }
        }

        public static string Data(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "terminology", name);

        public static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "soltenor-terminology-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        /// <summary>
        /// Loads default settings changed by <paramref name="configure"/>, then runs TerminologyPart
        /// over one file of the given units (English source, German target), as the check run does.
        /// </summary>
        public List<ITranslationUnit> Check(Action<SettingsContainer> configure, params (string Source, string Target)[] texts)
        {
            var settings = new SettingsContainer();
            configure(settings);
            Get<IAppSettingsService>().Load(settings);
            var file = CoreComposition.Instance.File("/terminology/" + Guid.NewGuid() + ".txt", texts);
            Get<TerminologyPart>().Check(file.TranslationUnits, new TaskCriteria { Progress = new EventBusProgress(Get<IEventBus>(), texts.Length, "") });
            return file.TranslationUnits;
        }

        /// <summary>
        /// Stands for the project service, whose real one needs the WPF message service (not
        /// here): no project is open, as when files are checked without one.
        /// </summary>
        [Export(typeof(IProjectService))]
        private sealed class NoProject : IProjectService
        {
            public Project CurrentProject => Project.Empty;
            public bool IsProjectLoaded => false;
            public bool HasUnsavedWork => false;
            public Task LoadAsync(string projectPath, bool setChanged = false) => throw new NotSupportedException();
            public void Unload(bool loadDefaultProfile = true) { }
            public Task SaveAsync() => throw new NotSupportedException();
            public Task SaveAsync(string projectPath) => throw new NotSupportedException();
            public IEnumerable<Project> GetRecentProjects() => Enumerable.Empty<Project>();
            public void RemoveInvalidProjectFromRecentList(string projectPath) { }
        }

        /// <summary>
        /// Stands for the common settings, whose real one keeps its values in the application
        /// settings class, which names WPF types (not here): the program's names, default view.
        /// </summary>
        [Export(typeof(ICommonSettings))]
        private sealed class Common : ICommonSettings
        {
            public string CompanyName => "Dorvilio";
            public string ApplicationName => "Soltenor";
            public int TagMode { get; set; }
            public bool ShowSpaces { get; set; }
            public bool ShowComments { get; set; }
            public bool IsFirstLaunch { get; set; }
            public string SegmentFontFamily { get; set; }
            public double SegmentFontSize { get; set; }
            public bool WrapText { get; set; }
        }

        private sealed class Locator : ServiceLocatorImplBase
        {
            private readonly CompositionContainer _container;

            public Locator(CompositionContainer container) { _container = container; }

            protected override object DoGetInstance(Type serviceType, string key) =>
                _container.GetExports(serviceType, null, key ?? AttributedModelServices.GetContractName(serviceType)).First().Value;

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType) =>
                _container.GetExports(serviceType, null, AttributedModelServices.GetContractName(serviceType)).Select(e => e.Value);
        }
    }

    /// <summary>
    /// A test that runs with the service locator over the terminology composition.
    /// </summary>
    public abstract class TerminologyTest : IDisposable
    {
        private readonly IDisposable _active = TerminologyComposition.Instance.Activate();

        public void Dispose() => _active.Dispose();
    }
}
