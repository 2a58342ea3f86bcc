using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using CommonServiceLocator;
using Microsoft.Practices.Prism.MefExtensions;
using Soltenor.API.Licenses;
using Soltenor.CloudIntegration.Provider;
using Soltenor.Consistency;
using Soltenor.Core.AppSettings.Implementations;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.SpecificSettings.CultureDependent;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Parts.Interfaces;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Data.Files.BlFiles.Implementations;
using Soltenor.Core.Data.Files.Storages.Interfaces;
using Soltenor.Core.Data.Files.Streamers.Interfaces;
using Soltenor.Core.Infrastructure.Parsers.Interfaces;
using Soltenor.Core.Messaging;
using Soltenor.Core.Segments;
using Soltenor.Core.Tasks;
using Soltenor.Core.Tasks.TaskProgress;
using Soltenor.Custom;
using Soltenor.Custom.Parsers.Interfaces;
using Soltenor.DataStorage.Storages;
using Soltenor.Data.Formats.Xliff;
using Soltenor.Formal;
using Soltenor.Grammar;
using Soltenor.Licenses.Services;
using Soltenor.Presentation.Problems.Models;
using Soltenor.Presentation.Problems.Services.Interfaces;
using Soltenor.Presentation.Profiles.Interfaces;
using Soltenor.Presentation.Reports.Builders.Managers.Interfaces;
using Soltenor.Presentation.UI.Services.Interfaces;
using Soltenor.Spelling;
using Soltenor.Terminology;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.Serialization;
using Soltenor.Utilities.System;
using Xunit;

// The program's classes reach the shared composition through the service locator (a segment edited
// in any test publishes on its event bus, where the check parts listen), so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Soltenor.Tests.Common
{
    /// <summary>
    /// The program composed with MEF as its start composes it: one container over the program's
    /// assemblies (the types that load under Mono, through <see cref="ProgramCatalog"/>), with the
    /// stand-ins of <see cref="ProgramStandIns"/> for the services whose real parts name WPF types,
    /// and the service locator set over it once for the whole run (the program's classes resolve
    /// services through it). The program's application data folder is a fresh folder holding the
    /// spelling tests' Hunspell dictionary. Tests that need services of their own, or swap a part,
    /// take a container of their own over the same parts (<see cref="NewContainer"/>).
    /// </summary>
    public sealed class ProgramComposition
    {
        // The parts are read once: reading them loads each type.
        private static readonly ComposablePartCatalog ProgramParts = Parts();

        public static readonly ProgramComposition Instance = new ProgramComposition();

        public CompositionContainer Container { get; }

        public T Get<T>() => Container.GetExportedValue<T>();

        private ProgramComposition()
        {
            PrepareAppData();
            Container = Compose(null);
            var locator = new MefServiceLocatorAdapter(Container);
            ServiceLocator.SetLocatorProvider(() => locator);
            Container.ComposeExportedValue(CustomEntryParsers());
        }

        /// <summary>
        /// A container of its own over the program's parts, those <paramref name="keep"/> keeps, and
        /// the given test parts (the service locator stays over the shared composition).
        /// </summary>
        public static CompositionContainer NewContainer(Func<ComposablePartDefinition, bool> keep = null, params Type[] testParts)
        {
            _ = Instance;
            return Compose(new AggregateCatalog(keep == null ? ProgramParts : ProgramParts.Filter(keep), new TypeCatalog(testParts)));
        }

        private static CompositionContainer Compose(ComposablePartCatalog catalog)
        {
            var container = new CompositionContainer(catalog ?? ProgramParts, true);
            // The windows and the report manager (whose builders format segments with WPF colours)
            // are left empty, as the paths tested never reach them.
            var batch = new CompositionBatch();
            batch.AddExportedValue<IWindowViewService>(null);
            batch.AddExportedValue<ICommonReportManager>(null);
            container.Compose(batch);
            return container;
        }

        private static ComposablePartCatalog Parts()
        {
            var program = ProgramCatalog.Of(typeof(XliffFileStorage), typeof(TerminologyPart), typeof(ILicenseService), typeof(IEventBus), typeof(SpellingPart),
                typeof(IProfileService), typeof(IStorage), typeof(ConsistencyPart), typeof(ILanguageService), typeof(CommonPart), typeof(ICloudProviderFactory),
                typeof(GrammarPart), typeof(CustomPart), typeof(ILicenseApi));
            // The program's parts for the contracts the stand-ins export are replaced by them.
            var standIns = new TypeCatalog(ProgramStandIns.Types);
            var replaced = standIns.Parts.SelectMany(p => p.ExportDefinitions).Select(e => e.ContractName).ToList();
            return new AggregateCatalog(program.Filter(p => !p.ExportDefinitions.Any(e => replaced.Contains(e.ContractName))), standIns);
        }

        /// <summary>
        /// The presentation's project language service holds a WPF collection view, so its class does
        /// not load under Mono, and the custom-check parser factory that reads the available languages
        /// from it (all languages, from the language service) cannot be composed. The factory is made
        /// here with the fields its constructor sets, the languages taken the same way.
        /// </summary>
        private ICustomEntryParserFactory CustomEntryParsers()
        {
            var factory = (ICustomEntryParserFactory)FormatterServices.GetUninitializedObject(typeof(CustomPart).Assembly.GetType("Soltenor.Custom.Parsers.Implementations.CustomEntryParserFactory"));
            void Set(string field, object value) => factory.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(factory, value);
            Set("_systemUtils", Get<ISystemUtils>());
            Set("_parserFactory", Get<IParserFactory>());
            Set("_jsonSerializationService", Get<IJsonSerializationService>());
            Set("_languages", Get<ILanguageService>().GetAll(true).Select(x => (object)x.Code).ToList());
            return factory;
        }

        /// <summary>
        /// The program's application data lives under the user's configuration folder; here a new
        /// one, holding the German Hunspell dictionary of data/spelling. The dictionary services
        /// lower-case the paths they open (Windows paths ignore case), so the folders are reachable
        /// under their lower-case names as well.
        /// </summary>
        private static void PrepareAppData()
        {
            var root = Path.Combine(Path.GetTempPath(), "soltenor-appdata-" + Guid.NewGuid().ToString("N"));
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
                System.IO.File.Copy(Data("spelling", file), Path.Combine(hunspell, file));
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

        /// <summary>A test data file: data/<paramref name="area"/>/<paramref name="name"/> beside the tests.</summary>
        public static string Data(string area, string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", area, name);

        /// <summary>A new folder of the temporary folder, named after the area.</summary>
        public static string NewFolder(string area) =>
            Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "soltenor-" + area + "-" + Guid.NewGuid().ToString("N"))).FullName;

        public LanguagePair Languages
        {
            get
            {
                var languages = Get<ILanguageService>();
                return new LanguagePair(languages.Get("en-US"), languages.Get("de-DE"));
            }
        }

        /// <summary>
        /// A file holding one unit per source/target pair (English into German), the texts split into
        /// text and tag elements as the plain-text formats split them.
        /// </summary>
        public BlFile File(string name, params (string Source, string Target)[] texts) => FileInto(name, "de-DE", texts);

        /// <summary>A file from English into the given language, one unit per source/target pair.</summary>
        public BlFile FileInto(string name, string targetLanguage, params (string Source, string Target)[] texts)
        {
            var languages = Get<ILanguageService>();
            var units = texts.Select(t => (ITranslationUnit)new TranslationUnit(
                new Segment(TagElementFactory.CreateElements(t.Source), true, languages),
                new Segment(TagElementFactory.CreateElements(t.Target), true, languages))).ToList();
            return new BlFile(name, units, new LanguagePair(languages.Get("en-US"), languages.Get(targetLanguage)));
        }

        /// <summary>
        /// Loads settings that start from the defaults and are changed by <paramref name="configure"/>.
        /// The program's culture profile (Core AppSettings/CultureSettings.vprofile) is "{}", so every
        /// language gets the defaults; its reader is WPF's resource loader, missing here.
        /// </summary>
        public void LoadSettings(Action<SettingsContainer> configure)
        {
            var settings = new SettingsContainer();
            foreach (var language in new[] { Languages.Source, Languages.Target })
            {
                settings.CultureSettingsByCode[language.Code] = new CultureSpecificSettings();
            }
            configure(settings);
            Get<IAppSettingsService>().Load(settings);
        }

        /// <summary>
        /// Loads settings changed by <paramref name="configure"/>, then runs the check part of the given
        /// type over one file of the given units (English source, German target), as the check run does.
        /// </summary>
        public BlFile Check(Type part, Action<SettingsContainer> configure, params (string Source, string Target)[] texts)
        {
            LoadSettings(configure);
            var file = File("/" + part.Name + "/" + Guid.NewGuid() + ".txt", texts);
            Check(part, file.TranslationUnits);
            return file;
        }

        /// <summary>Runs the check part of the given type over the units, as the check run does.</summary>
        public void Check(Type part, List<ITranslationUnit> units)
        {
            var checkPart = (ICheckPart)Container.GetExportedValue<object>(AttributedModelServices.GetContractName(part));
            checkPart.Check(units, new TaskCriteria { Progress = new EventBusProgress(Get<IEventBus>(), units.Count, "") });
        }

        public List<T> Errors<T>() where T : CheckError => Get<IErrorStorage>().Get<T>().ToList();

        /// <summary>The problems the checks reported since the last call.</summary>
        public List<Problem> TakeProblems() => ((ProgramStandIns.RecordedProblems)Get<IProblemsService>()).Take();

        /// <summary>The text a range of a segment covers.</summary>
        public static string Text(SegmentRange range) =>
            string.Concat(range.Ranges.Select(r => r.End < r.Start ? string.Empty : r.Element.Text.Substring(r.Start, r.End - r.Start + 1)));

        /// <summary>
        /// The streamer the storage the program picks for this file makes (BlFileStorage&lt;TStreamer&gt;
        /// news one up); the storage's own Load stops at the licence check, which has no protector here.
        /// </summary>
        public static IBlFileStreamer Streamer(CompositionContainer container, string path)
        {
            var type = container.GetExportedValue<IBlFileStorageFactory>().GetStorage(path).GetType();
            while (!type.IsGenericType)
                type = type.BaseType;
            return (IBlFileStreamer)Activator.CreateInstance(type.GetGenericArguments()[0]);
        }
    }
}
