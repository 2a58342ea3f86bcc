using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using Soltenor.Consistency;
using Soltenor.Core.AppSettings.Implementations;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Data.Files.BlFiles.Implementations;
using Soltenor.Core.Messaging;
using Soltenor.Core.Tasks;
using Soltenor.Core.Tasks.TaskProgress;
using Soltenor.Presentation.Reports.Builders.Factories.Interfaces;
using Soltenor.Tests.Core;

namespace Soltenor.Tests.Consistency
{
    /// <summary>
    /// The Consistency assembly composed with MEF over the Core composition (the one the service
    /// locator serves, so edits publish on the bus ConsistencyPart listens to), with the Core
    /// services that gather parts of other assemblies, as the program composes them all in one.
    /// </summary>
    public sealed class ConsistencyComposition
    {
        public static readonly ConsistencyComposition Instance = new ConsistencyComposition();

        public CompositionContainer Container { get; }

        public T Get<T>() => Container.GetExportedValue<T>();

        private ConsistencyComposition()
        {
            // Composed here as well: the check factory creator, so that it gathers this assembly's
            // factories, the file service with the cloud integration it needs, and the presentation's
            // report factory (its other report services are WPF-bound or stop at the licence guard).
            var coreNames = new[] { "CheckFactoryCreator", "BlFileService", "BlFileSaverFactory", "CloudBlFileSaver" };
            var core = typeof(ICheckFactoryCreator).Assembly.GetTypes().Where(t => coreNames.Contains(t.Name))
                .Concat(new[] { typeof(IReportFactory).Assembly.GetType("Soltenor.Presentation.Reports.Builders.Factories.Implementations.ReportFactory") });
            var types = new[] { typeof(ConsistencyPart).Assembly, Assembly.Load("Soltenor.CloudIntegration") }.SelectMany(LoadableTypes).Concat(core).ToArray();
            Container = new CompositionContainer(new TypeCatalog(types), CoreComposition.Instance.Container);
        }

        /// <summary>
        /// Loads default settings changed by <paramref name="configure"/>, then runs ConsistencyPart
        /// over one file of the given units, as the check run does.
        /// </summary>
        public BlFile Check(Action<SettingsContainer> configure, params (string Source, string Target)[] texts)
        {
            var settings = new SettingsContainer();
            configure(settings);
            Get<IAppSettingsService>().Load(settings);
            var file = CoreComposition.Instance.File("/consistency/" + Guid.NewGuid() + ".txt", texts);
            Get<ConsistencyPart>().Check(file.TranslationUnits, new TaskCriteria { Progress = new EventBusProgress(Get<IEventBus>(), texts.Length, "") });
            return file;
        }

        public List<ConsistencyError> Errors => Get<IErrorStorage>().Get<ConsistencyError>().ToList();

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
