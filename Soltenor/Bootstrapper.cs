/*
 * Prism's MefBootstrapper calls the overrides below during Run. The catalog is built first, then
 * the region behaviours are set, then CreateShell and InitializeShell run. After the base Run
 * returns, the start arguments are handed to the shown shell.
 */
using System.ComponentModel.Composition.Hosting;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Microsoft.Practices.Prism.MefExtensions;
using Microsoft.Practices.Prism.Regions;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;
using Soltenor.Presentation.PrismExtensions.Behaviours;

namespace Soltenor
{
    /// <summary>
    /// Composes the program: MEF over its assemblies, the service locator, the region behaviours,
    /// the Prism modules and the shell, which then acts on the command line.
    /// </summary>
    public class Bootstrapper : MefBootstrapper
    {
        private readonly StartArguments _arguments;

        public Bootstrapper(StartArguments arguments)
        {
            _arguments = arguments;
        }

        protected override void ConfigureAggregateCatalog()
        {
            // Each name goes through Assembly.Load. An assembly that cannot be found throws here
            // and stops the start.
            foreach (var assembly in ProgramAssemblies.Load())
                AggregateCatalog.Catalogs.Add(new AssemblyCatalog(assembly));
        }

        protected override IRegionBehaviorFactory ConfigureDefaultRegionBehaviors()
        {
            var factory = base.ConfigureDefaultRegionBehaviors();
            // AddIfMissing leaves a behaviour already registered under the same key in place.
            factory.AddIfMissing(nameof(AutoPopulateExportedViewsBehavior), typeof(AutoPopulateExportedViewsBehavior));
            factory.AddIfMissing(nameof(DynamicPopulateTabsBehavior), typeof(DynamicPopulateTabsBehavior));
            factory.AddIfMissing(nameof(OverrideRegionDefaultSortBehavoir), typeof(OverrideRegionDefaultSortBehavoir));
            factory.AddIfMissing(nameof(MergeBarsRegionBehavior), typeof(MergeBarsRegionBehavior));
            return factory;
        }

        protected override DependencyObject CreateShell()
        {
            // The common settings carry the previous version's settings over on the first launch.
            var common = Container.GetExportedValue<ICommonSettings>();
            // The flag is read once and then cleared, so any later read returns false.
            if (common.IsFirstLaunch)
                common.IsFirstLaunch = false;
            // RenderOptions.ProcessRenderMode applies to the whole process. It is set here, before
            // the shell window exists, so that window renders in software too.
            if (Container.GetExportedValue<IOptionsSettings>().UseSoftwareRendering)
                RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
            return Container.GetExportedValue<Shell>();
        }

        protected override void InitializeShell()
        {
            // The shell becomes MainWindow before it is shown.
            Application.Current.MainWindow = (Window)Shell;
            Application.Current.MainWindow.Show();
        }

        public override void Run(bool runWithDefaultConfiguration)
        {
            // The arguments are opened only after the base run has composed, created and shown the
            // shell.
            base.Run(runWithDefaultConfiguration);
            ((Shell)Shell).Open(_arguments);
        }
    }
}
