using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CommonServiceLocator;
using Soltenor.Core.AppSettings.Implementations;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.SpecificSettings.CultureDependent;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Data.Files.BlFiles.Implementations;
using Soltenor.Core.Messaging;
using Soltenor.Core.Tasks;
using Soltenor.Core.Tasks.TaskProgress;
using Soltenor.Grammar;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;
using Soltenor.Presentation.Problems.Models;
using Soltenor.Presentation.Problems.Services.Interfaces;
using Soltenor.Presentation.Projects;
using Soltenor.Presentation.Projects.Services.Interfaces;
using Soltenor.Spelling;
using Soltenor.Tests.Common;
using Soltenor.Tests.Core;

namespace Soltenor.Tests.Spelling
{
    /// <summary>
    /// Spelling (007), Grammar (018) and Presentation composed with MEF over the Core composition, with
    /// the Core services that gather parts of other assemblies, as the program composes them all in one.
    /// The service locator is set over this container (the settings read the paths through it), and the
    /// program's application data folder is a fresh folder holding the test's Hunspell dictionary.
    /// Three presentation services whose real parts need WPF to be made (not here) are stood in for
    /// below: the problems dialog, the project service and the common settings.
    /// </summary>
    public sealed class SpellingComposition
    {
        public static readonly SpellingComposition Instance = new SpellingComposition();

        public CompositionContainer Container { get; }

        public T Get<T>() => Container.GetExportedValue<T>();

        private SpellingComposition()
        {
            PrepareAppData();
            var coreNames = new[] { "CheckFactoryCreator", "BlFileService", "BlFileSaverFactory", "CloudBlFileSaver" };
            var core = typeof(ICheckFactoryCreator).Assembly.GetTypes().Where(t => coreNames.Contains(t.Name));
            var types = new[] { typeof(SpellingPart).Assembly, typeof(GrammarPart).Assembly, Assembly.Load("Presentation"), Assembly.Load("Soltenor.CloudIntegration") }
                .SelectMany(ProgramCatalog.LoadableTypes).Where(Composable).Where(t => t.Name != "CommonSettings").Concat(core)
                .Concat(new[] { typeof(RecordedProblems), typeof(NoProject), typeof(ProgramNames) }).ToArray();
            Container = new CompositionContainer(new TypeCatalog(types), CoreComposition.Instance.Container);
            _locator = new Locator(Container);
        }

        private readonly Locator _locator;

        /// <summary>
        /// The program's application data lives under the user's configuration folder; here a new
        /// one. The dictionary services lower-case the paths they open (Windows paths ignore case),
        /// so the folders are reachable under their lower-case names as well.
        /// </summary>
        private static void PrepareAppData()
        {
            var root = Path.Combine(Path.GetTempPath(), "soltenor-spelling-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", root);
            var folder = root;
            foreach (var name in new[] { "Dorvilio", "Soltenor", "Dictionaries" })
            {
                folder = Link(folder, name);
            }
            Link(folder, "Users");
            var hunspell = Link(folder, "Hunspell");
            foreach (var file in new[] { "de.dic", "de.aff" })
            {
                File.Copy(Data(file), Path.Combine(hunspell, file));
            }
        }

        private static string Link(string parent, string name)
        {
            var folder = Directory.CreateDirectory(Path.Combine(parent, name)).FullName;
            if (Path.DirectorySeparatorChar == '/')
            {
                Process.Start(new ProcessStartInfo("ln", $"-s \"{name}\" \"{Path.Combine(parent, name.ToLowerInvariant())}\"") { UseShellExecute = false })?.WaitForExit();
            }
            return folder;
        }

        // Parts whose exported or imported members name WPF types (views, view models holding WPF
        // types) are left out, as WPF is not here.
        private static bool Composable(Type type)
        {
            try { return new TypeCatalog(type).Parts.All(p => p.ExportDefinitions.Any() | p.ImportDefinitions.Any() | true); }
            catch (TypeLoadException) { return false; }
            catch (FileNotFoundException) { return false; }
        }

        public static string Data(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "spelling", name);

        /// <summary>
        /// Loads default settings changed by <paramref name="configure"/>, then runs the part over one
        /// file of the given units (English source, German target), as the check run does.
        /// </summary>
        public BlFile Check(Type part, Action<SettingsContainer> configure, params (string Source, string Target)[] texts)
        {
            // This container serves what Core's does, and the presentation and spelling parts.
            ServiceLocator.SetLocatorProvider(() => _locator);
            var settings = new SettingsContainer();
            foreach (var language in new[] { CoreComposition.Instance.Languages.Source, CoreComposition.Instance.Languages.Target })
            {
                settings.CultureSettingsByCode[language.Code] = new CultureSpecificSettings();
            }
            configure(settings);
            Get<IAppSettingsService>().Load(settings);
            var file = CoreComposition.Instance.File("/spelling/" + Guid.NewGuid() + ".txt", texts);
            var checkPart = (Soltenor.Core.Checking.Parts.Interfaces.ICheckPart)Container.GetExportedValue<object>(AttributedModelServices.GetContractName(part));
            checkPart.Check(file.TranslationUnits, new TaskCriteria { Progress = new EventBusProgress(Get<IEventBus>(), texts.Length, "") });
            return file;
        }

        public List<T> Errors<T>() where T : Soltenor.Core.Checking.Errors.CheckError => Get<IErrorStorage>().Get<T>().ToList();

        /// <summary>
        /// The problems the checks reported since the last call.
        /// </summary>
        public List<Problem> TakeProblems() => ((RecordedProblems)Get<IProblemsService>()).Take();

        /// <summary>
        /// Stands for the problems service, whose real one shows a WPF dialog (not here): keeps
        /// the problems the checks report.
        /// </summary>
        [Export(typeof(IProblemsService))]
        private sealed class RecordedProblems : IProblemsService
        {
            private readonly List<Problem> _problems = new List<Problem>();

            public void Add(Problem problem) => _problems.Add(problem);
            public void AddRange(IEnumerable<Problem> problems) => _problems.AddRange(problems);
            public void ShowProblems(ISettingsContainer settings) => Take();

            public List<Problem> Take()
            {
                var problems = _problems.ToList();
                _problems.Clear();
                return problems;
            }
        }

        /// <summary>
        /// Stands for the common settings, whose real ones keep the rest in a settings class that
        /// holds a WPF window state (not here): the program's company and application names,
        /// which the application data folder is named after.
        /// </summary>
        [Export(typeof(ICommonSettings))]
        private sealed class ProgramNames : ICommonSettings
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

        public static string Text(Soltenor.Core.Segments.SegmentRange range) =>
            string.Concat(range.Ranges.Select(r => r.End < r.Start ? string.Empty : r.Element.Text.Substring(r.Start, r.End - r.Start + 1)));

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
}
