using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using Soltenor.Core.AppSettings.Implementations;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.SpecificSettings.CultureDependent;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Data.Files.BlFiles.Implementations;
using Soltenor.Core.Messaging;
using Soltenor.Core.Tasks;
using Soltenor.Core.Tasks.TaskProgress;
using Soltenor.Formal;
using Soltenor.Tests.Core;

namespace Soltenor.Tests.Formal
{
    /// <summary>
    /// The Formal assembly composed with MEF over the Core composition (the one the service
    /// locator serves, so edits publish on the bus CommonPart listens to). Composed here as well:
    /// the check factory creator, so it gathers the Formal factories, and the cloud integration
    /// with the Core file services that need it, as the program composes them all in one.
    /// </summary>
    public sealed class FormalComposition
    {
        public static readonly FormalComposition Instance = new FormalComposition();

        public CompositionContainer Container { get; }

        public T Get<T>() => Container.GetExportedValue<T>();

        private FormalComposition()
        {
            var coreNames = new[] { "CheckFactoryCreator", "BlFileService", "BlFileSaverFactory", "CloudBlFileSaver" };
            var core = typeof(ICheckFactoryCreator).Assembly.GetTypes().Where(t => coreNames.Contains(t.Name));
            var types = LoadableTypes(typeof(CommonPart).Assembly).Concat(LoadableTypes(Assembly.Load("Soltenor.CloudIntegration"))).Concat(core);
            Container = new CompositionContainer(new TypeCatalog(types), CoreComposition.Instance.Container);
        }

        /// <summary>
        /// Loads settings that start from the defaults and are changed by <paramref name="configure"/>,
        /// then runs CommonPart over one file of the given units, as the check run does.
        /// </summary>
        public (BlFile File, List<CommonError> Errors) Check(Action<SettingsContainer> configure, params (string Source, string Target)[] texts)
        {
            var settings = new SettingsContainer();
            // The program's culture profile (Core AppSettings/CultureSettings.vprofile) is "{}", so
            // every language gets the defaults; its reader is WPF's resource loader, missing here.
            foreach (var language in new[] { CoreComposition.Instance.Languages.Source, CoreComposition.Instance.Languages.Target })
            {
                settings.CultureSettingsByCode[language.Code] = new CultureSpecificSettings();
            }
            configure(settings);
            Get<IAppSettingsService>().Load(settings);
            var file = CoreComposition.Instance.File("/formal/" + Guid.NewGuid() + ".txt", texts);
            Get<CommonPart>().Check(file.TranslationUnits, new TaskCriteria { Progress = new EventBusProgress(Get<IEventBus>(), texts.Length, "") });
            return (file, Errors);
        }

        public List<CommonError> Errors => Get<IErrorStorage>().Get<CommonError>().ToList();

        // Types whose members name assemblies Mono lacks (WPF views) are left out.
        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            return types.Where(t =>
            {
                try { new TypeCatalog(t).Parts.SelectMany(p => p.ExportDefinitions.Cast<object>().Concat(p.ImportDefinitions)).ToList(); return true; }
                catch (TypeLoadException) { return false; }
                catch (System.IO.FileNotFoundException) { return false; }
            });
        }
    }
}
