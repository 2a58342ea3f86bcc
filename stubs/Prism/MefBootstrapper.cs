// Stand-in for Prism 4's MEF bootstrapper (Microsoft.Practices.Prism.MefExtensions): builds the
// MEF container over the catalog the start fills, the service locator, the region services and
// the shell, then initializes every exported IModule.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CommonServiceLocator;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;

namespace Microsoft.Practices.Prism.MefExtensions
{
    public abstract class MefBootstrapper
    {
        protected AggregateCatalog AggregateCatalog { get; set; }
        protected CompositionContainer Container { get; set; }
        protected DependencyObject Shell { get; set; }

        public void Run() => Run(true);

        /// <summary>
        /// This stub ignores runWithDefaultConfiguration and always runs the same steps, whereas
        /// Prism uses false to leave its default services out.
        /// </summary>
        public virtual void Run(bool runWithDefaultConfiguration)
        {
            AggregateCatalog = CreateAggregateCatalog();
            ConfigureAggregateCatalog();
            Container = CreateContainer();
            ConfigureContainer();
            ConfigureServiceLocator();
            ConfigureRegionAdapterMappings();
            // The base method registers no behavior, so regions get none by default here, unlike
            // Prism, which adds its standard region behaviors.
            ConfigureDefaultRegionBehaviors();
            Shell = CreateShell();
            if (Shell != null)
            {
                RegionManager.SetRegionManager(Shell, Container.GetExportedValue<IRegionManager>());
                InitializeShell();
            }
            InitializeModules();
        }

        protected virtual AggregateCatalog CreateAggregateCatalog() => new AggregateCatalog();

        /// <summary>Add the program's assemblies to AggregateCatalog here.</summary>
        protected virtual void ConfigureAggregateCatalog() { }

        protected virtual CompositionContainer CreateContainer() => new CompositionContainer(AggregateCatalog);

        /// <summary>Puts the container, the service locator and the Prism services into the container.</summary>
        protected virtual void ConfigureContainer()
        {
            Container.ComposeExportedValue(Container);
            Container.ComposeExportedValue<IServiceLocator>(new MefServiceLocatorAdapter(Container));
            Container.ComposeExportedValue<IRegionManager>(new RegionManager());
            Container.ComposeExportedValue<IEventAggregator>(new EventAggregator());
            Container.ComposeExportedValue(new RegionAdapterMappings());
            Container.ComposeExportedValue<IRegionBehaviorFactory>(new RegionBehaviorFactory());
        }

        protected virtual void ConfigureServiceLocator()
        {
            var locator = Container.GetExportedValue<IServiceLocator>();
            ServiceLocator.SetLocatorProvider(() => locator);
        }

        protected virtual RegionAdapterMappings ConfigureRegionAdapterMappings()
        {
            var mappings = Container.GetExportedValue<RegionAdapterMappings>();
            mappings.RegisterMapping(typeof(Selector), new SelectorRegionAdapter());
            mappings.RegisterMapping(typeof(ItemsControl), new ItemsControlRegionAdapter());
            mappings.RegisterMapping(typeof(ContentControl), new ContentControlRegionAdapter());
            return mappings;
        }

        /// <summary>Register the behaviors every region gets with AddIfMissing.</summary>
        protected virtual IRegionBehaviorFactory ConfigureDefaultRegionBehaviors() => Container.GetExportedValue<IRegionBehaviorFactory>();

        protected abstract DependencyObject CreateShell();

        protected virtual void InitializeShell() { }

        protected virtual void InitializeModules()
        {
            // Each exported IModule is initialized directly, with no module catalog, dependency
            // order or on-demand loading, unlike Prism, which runs IModuleManager.
            foreach (var module in Container.GetExportedValues<IModule>()) module.Initialize();
        }
    }

    /// <summary>Service locator over the MEF container.</summary>
    public class MefServiceLocatorAdapter : ServiceLocatorImplBase
    {
        private readonly CompositionContainer _container;

        public MefServiceLocatorAdapter(CompositionContainer container) { _container = container; }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            var exports = _container.GetExports(serviceType, null, key ?? AttributedModelServices.GetContractName(serviceType)).ToArray();
            if (exports.Length == 0) throw new ActivationException("No export of " + serviceType + (key == null ? "" : " named " + key) + ".");
            return exports[0].Value;
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType) =>
            _container.GetExports(serviceType, null, AttributedModelServices.GetContractName(serviceType)).Select(e => e.Value);
    }
}
