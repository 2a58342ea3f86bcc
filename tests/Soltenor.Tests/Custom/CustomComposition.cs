using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Implementations;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.SpecificSettings.Custom;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Data.Files.BlFiles.Implementations;
using Soltenor.Core.Messaging;
using Soltenor.Core.Segments;
using Soltenor.Core.Tasks;
using Soltenor.Core.Tasks.TaskProgress;
using Soltenor.Presentation.Reports.Builders.Factories.Interfaces;
using Soltenor.Custom;
using Soltenor.Core.Infrastructure.Parsers.Interfaces;
using Soltenor.Custom.Parsers.Interfaces;
using Soltenor.Utilities.Serialization;
using Soltenor.Utilities.System;
using Soltenor.Tests.Core;
using Soltenor.Utilities.Languages;

namespace Soltenor.Tests.Custom
{
    /// <summary>
    /// The Custom assembly composed with MEF over the Core composition, with the Core services that
    /// gather parts of other assemblies, as the program composes them all in one.
    /// </summary>
    public sealed class CustomComposition
    {
        public static readonly CustomComposition Instance = new CustomComposition();

        public CompositionContainer Container { get; }

        public T Get<T>() => Container.GetExportedValue<T>();

        private CustomComposition()
        {
            // Composed here as well: the check factory creator, so that it gathers this assembly's
            // factories, the file service with the cloud integration it needs, and the presentation's
            // report factory (its other report services are WPF-bound or stop at the licence guard).
            var coreNames = new[] { "CheckFactoryCreator", "BlFileService", "BlFileSaverFactory", "CloudBlFileSaver" };
            var core = typeof(ICheckFactoryCreator).Assembly.GetTypes().Where(t => coreNames.Contains(t.Name))
                .Concat(new[] { typeof(IReportFactory).Assembly.GetType("Soltenor.Presentation.Reports.Builders.Factories.Implementations.ReportFactory") });
            var types = new[] { typeof(CustomPart).Assembly, Assembly.Load("Soltenor.CloudIntegration") }.SelectMany(LoadableTypes).Concat(core).ToArray();
            Container = new CompositionContainer(new TypeCatalog(types), CoreComposition.Instance.Container);
            // The presentation's project language service holds a WPF collection view, so its class
            // does not load under Mono, and the parser factory that reads the available languages from
            // it (all languages, from the language service) cannot be composed. The factory is made
            // here with the fields its constructor sets, the languages taken the same way.
            var factory = (ICustomEntryParserFactory)FormatterServices.GetUninitializedObject(typeof(CustomPart).Assembly.GetType("Soltenor.Custom.Parsers.Implementations.CustomEntryParserFactory"));
            Set(factory, "_systemUtils", Get<ISystemUtils>());
            Set(factory, "_parserFactory", Get<IParserFactory>());
            Set(factory, "_jsonSerializationService", Get<IJsonSerializationService>());
            Set(factory, "_languages", Get<ILanguageService>().GetAll(true).Select(x => (object)x.Code).ToList());
            Container.ComposeExportedValue(factory);
        }

        private static void Set(object o, string field, object value) =>
            o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);

        /// <summary>
        /// Loads settings with the user-defined checks on and the given entries, then runs CustomPart
        /// over the units of the given files, as the check run does.
        /// </summary>
        public List<CustomError> Check(IEnumerable<CustomCheckEntry> entries, params BlFile[] files)
        {
            var settings = new SettingsContainer();
            settings.Custom.IsCustomCheckEnabled.Value = true;
            foreach (var entry in entries)
            {
                settings.Custom.Entries.Value.Add(entry);
            }
            Get<IAppSettingsService>().Load(settings);
            var units = files.SelectMany(f => f.TranslationUnits).ToList();
            Get<CustomPart>().Check(units, new TaskCriteria { Progress = new EventBusProgress(Get<IEventBus>(), units.Count, "") });
            return Get<IErrorStorage>().Get<CustomError>().ToList();
        }

        /// <summary>A file from English into the given language, one unit per source/target pair.</summary>
        public BlFile File(string targetLanguage, params (string Source, string Target)[] texts)
        {
            var languages = Get<ILanguageService>();
            var units = texts.Select(t => (ITranslationUnit)new TranslationUnit(
                new Segment(TagElementFactory.CreateElements(t.Source), true, languages),
                new Segment(TagElementFactory.CreateElements(t.Target), true, languages))).ToList();
            return new BlFile("/custom/" + Guid.NewGuid() + ".txt", units, new LanguagePair(languages.Get("en-US"), languages.Get(targetLanguage)));
        }

        // Types whose members name assemblies Mono lacks (WPF views and view models) are left out.
        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
            return types.Where(t =>
            {
                try { new TypeCatalog(t).Parts.SelectMany(p => p.ExportDefinitions.Cast<object>().Concat(p.ImportDefinitions)).ToList(); return true; }
                catch (TypeLoadException) { return false; }
                catch (System.IO.FileNotFoundException) { return false; }
            });
        }
    }
}
