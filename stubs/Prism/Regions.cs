// Stand-in for Prism 4 regions (Microsoft.Practices.Prism.Regions): regions named on host controls
// in XAML, views kept per region (sorted by SortComparison), region behaviours and adapters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CommonServiceLocator;

namespace Microsoft.Practices.Prism.Regions
{
    public interface IViewsCollection : IEnumerable<object>, INotifyCollectionChanged
    {
        bool Contains(object value);
    }

    public interface IRegion
    {
        string Name { get; set; }
        IViewsCollection Views { get; }
        IViewsCollection ActiveViews { get; }
        Comparison<object> SortComparison { get; set; }
        IRegionManager RegionManager { get; set; }
        IRegionBehaviorCollection Behaviors { get; }
        void Add(object view);
        void Remove(object view);
        void Activate(object view);
        void Deactivate(object view);
    }

    public interface IRegionCollection : IEnumerable<IRegion>
    {
        IRegion this[string regionName] { get; }
        void Add(IRegion region);
        bool Remove(string regionName);
        bool ContainsRegionWithName(string regionName);
    }

    public interface IRegionManager
    {
        IRegionCollection Regions { get; }
        IRegionManager CreateRegionManager();
    }

    public interface IRegionBehavior
    {
        IRegion Region { get; set; }
        void Attach();
    }

    public interface IRegionBehaviorCollection : IEnumerable<KeyValuePair<string, IRegionBehavior>>
    {
        void Add(string key, IRegionBehavior regionBehavior);
        bool ContainsKey(string key);
        IRegionBehavior this[string key] { get; }
    }

    public interface IRegionBehaviorFactory : IEnumerable<string>
    {
        void AddIfMissing(string behaviorKey, Type behaviorType);
        bool ContainsKey(string behaviorKey);
        IRegionBehavior CreateFromKey(string key);
    }

    public interface IRegionAdapter
    {
        IRegion Initialize(object regionTarget, string regionName);
    }

    /// <summary>Names the order a view takes among the views of a region.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ViewSortHintAttribute : Attribute
    {
        public ViewSortHintAttribute(string hint) { Hint = hint; }
        public string Hint { get; private set; }
    }

    public abstract class RegionBehavior : IRegionBehavior
    {
        private IRegion _region;

        public IRegion Region
        {
            get => _region;
            set
            {
                if (IsAttached) throw new InvalidOperationException("The region of an attached behavior cannot change.");
                _region = value;
            }
        }

        public bool IsAttached { get; private set; }

        public void Attach()
        {
            if (_region == null) throw new InvalidOperationException("Region must be set before Attach.");
            IsAttached = true;
            OnAttach();
        }

        protected abstract void OnAttach();
    }

    public class ViewsCollection : ObservableCollection<object>, IViewsCollection
    {
        internal Comparison<object> Comparison;

        internal void AddSorted(object view)
        {
            var index = Count;
            while (Comparison != null && index > 0 && Comparison(this[index - 1], view) > 0) index--;
            Insert(index, view);
        }

        internal void Sort()
        {
            if (Comparison == null) return;
            var sorted = this.OrderBy(v => v, Comparer<object>.Create(Comparison)).ToList();
            for (var i = 0; i < sorted.Count; i++)
            {
                var j = IndexOf(sorted[i]);
                if (j != i) Move(j, i);
            }
        }
    }

    public class Region : IRegion
    {
        private readonly ViewsCollection _views = new ViewsCollection();
        private readonly ViewsCollection _activeViews = new ViewsCollection();
        /// <summary>
        /// Starts as null in this stub, so views keep the order they were added in and
        /// ViewSortHintAttribute is never read, whereas Prism's Region defaults to a comparison
        /// that orders views by that hint.
        /// </summary>
        private Comparison<object> _sortComparison;

        public Region() { Behaviors = new RegionBehaviorCollection(this); }

        public string Name { get; set; }
        public IViewsCollection Views => _views;
        public IViewsCollection ActiveViews => _activeViews;
        public IRegionManager RegionManager { get; set; }
        public IRegionBehaviorCollection Behaviors { get; }

        /// <summary>When set, activating a view deactivates the others (content and selector hosts).</summary>
        public bool SingleActiveView { get; set; }

        public Comparison<object> SortComparison
        {
            get => _sortComparison;
            set
            {
                _sortComparison = _views.Comparison = _activeViews.Comparison = value;
                _views.Sort();
                _activeViews.Sort();
            }
        }

        public void Add(object view)
        {
            if (view == null) throw new ArgumentNullException(nameof(view));
            if (_views.Contains(view)) throw new InvalidOperationException("The view is already in region " + Name + ".");
            _views.AddSorted(view);
        }

        public void Remove(object view)
        {
            if (!_views.Contains(view)) throw new ArgumentException("The view is not in region " + Name + ".", nameof(view));
            _activeViews.Remove(view);
            _views.Remove(view);
        }

        public void Activate(object view)
        {
            if (!_views.Contains(view)) throw new ArgumentException("The view is not in region " + Name + ".", nameof(view));
            if (_activeViews.Contains(view)) return;
            if (SingleActiveView) foreach (var other in _activeViews.ToArray()) _activeViews.Remove(other);
            _activeViews.AddSorted(view);
        }

        /// <summary>
        /// A view not in the region is silently ignored here, whereas Prism's Region throws
        /// ArgumentException for it.
        /// </summary>
        public void Deactivate(object view) => _activeViews.Remove(view);
    }

    public class RegionBehaviorCollection : IRegionBehaviorCollection
    {
        private readonly IRegion _region;
        private readonly Dictionary<string, IRegionBehavior> _behaviors = new Dictionary<string, IRegionBehavior>();

        public RegionBehaviorCollection(IRegion region) { _region = region; }

        /// <summary>Attaches the behavior to the region as it is added.</summary>
        public void Add(string key, IRegionBehavior regionBehavior)
        {
            _behaviors.Add(key, regionBehavior);
            regionBehavior.Region = _region;
            regionBehavior.Attach();
        }

        public bool ContainsKey(string key) => _behaviors.ContainsKey(key);
        public IRegionBehavior this[string key] => _behaviors[key];
        public IEnumerator<KeyValuePair<string, IRegionBehavior>> GetEnumerator() => _behaviors.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Makes the behaviors registered by key through the service locator (MEF exports).</summary>
    public class RegionBehaviorFactory : IRegionBehaviorFactory
    {
        private readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        public void AddIfMissing(string behaviorKey, Type behaviorType)
        {
            // The type is stored unchecked in this stub, whereas Prism throws ArgumentException
            // when behaviorType does not implement IRegionBehavior.
            if (!_types.ContainsKey(behaviorKey)) _types.Add(behaviorKey, behaviorType);
        }

        public bool ContainsKey(string behaviorKey) => _types.ContainsKey(behaviorKey);
        public IRegionBehavior CreateFromKey(string key) => (IRegionBehavior)ServiceLocator.Current.GetInstance(_types[key]);
        public IEnumerator<string> GetEnumerator() => _types.Keys.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class RegionCollection : IRegionCollection
    {
        private readonly IRegionManager _manager;
        private readonly List<IRegion> _regions = new List<IRegion>();

        public RegionCollection(IRegionManager manager) { _manager = manager; }

        public IRegion this[string regionName] =>
            _regions.FirstOrDefault(r => r.Name == regionName) ?? throw new KeyNotFoundException("No region named " + regionName + ".");

        public void Add(IRegion region)
        {
            // A region with a null Name is accepted here, whereas Prism throws
            // InvalidOperationException for it.
            if (ContainsRegionWithName(region.Name)) throw new ArgumentException("A region named " + region.Name + " is already registered.");
            _regions.Add(region);
            region.RegionManager = _manager;
        }

        /// <summary>
        /// Removed regions keep their RegionManager in this stub, while Prism sets it to null on
        /// removal.
        /// </summary>
        public bool Remove(string regionName) => _regions.RemoveAll(r => r.Name == regionName) > 0;
        public bool ContainsRegionWithName(string regionName) => _regions.Any(r => r.Name == regionName);
        public IEnumerator<IRegion> GetEnumerator() => _regions.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// Region manager; the attached RegionName makes a region of its host once the host is loaded,
    /// registered with the nearest RegionManager set on the host or its logical parents, else the
    /// service locator's.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(OnRegionNameChanged));

        public static readonly DependencyProperty RegionManagerProperty = DependencyProperty.RegisterAttached(
            "RegionManager", typeof(IRegionManager), typeof(RegionManager), new PropertyMetadata(null));

        public RegionManager() { Regions = new RegionCollection(this); }

        public IRegionCollection Regions { get; }
        public IRegionManager CreateRegionManager() => new RegionManager();

        public static string GetRegionName(DependencyObject d) => (string)d.GetValue(RegionNameProperty);
        public static void SetRegionName(DependencyObject d, string value) => d.SetValue(RegionNameProperty, value);
        public static IRegionManager GetRegionManager(DependencyObject d) => (IRegionManager)d.GetValue(RegionManagerProperty);
        public static void SetRegionManager(DependencyObject d, IRegionManager value) => d.SetValue(RegionManagerProperty, value);

        private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FrameworkElement element && !element.IsLoaded)
            {
                RoutedEventHandler onLoaded = null;
                onLoaded = (s, a) => { element.Loaded -= onLoaded; CreateRegion(d); };
                element.Loaded += onLoaded;
            }
            else
            {
                CreateRegion(d);
            }
        }

        private static void CreateRegion(DependencyObject host)
        {
            var name = GetRegionName(host);
            var manager = FindRegionManager(host) ?? ServiceLocator.Current.GetInstance<IRegionManager>();
            if (name == null || manager.Regions.ContainsRegionWithName(name)) return;

            var region = ServiceLocator.Current.GetInstance<RegionAdapterMappings>().GetMapping(host.GetType()).Initialize(host, name);
            manager.Regions.Add(region);
            var factory = ServiceLocator.Current.GetInstance<IRegionBehaviorFactory>();
            foreach (var key in factory.ToArray())
            {
                var behavior = factory.CreateFromKey(key);
                if (behavior is Behaviors.IHostAwareRegionBehavior hostAware) hostAware.HostControl = host;
                region.Behaviors.Add(key, behavior);
            }
        }

        private static IRegionManager FindRegionManager(DependencyObject d)
        {
            for (var current = d; current != null; current = LogicalTreeHelper.GetParent(current))
            {
                if (GetRegionManager(current) is IRegionManager manager) return manager;
            }
            return null;
        }
    }

    public class RegionAdapterMappings
    {
        private readonly Dictionary<Type, IRegionAdapter> _mappings = new Dictionary<Type, IRegionAdapter>();

        /// <summary>
        /// Registering a type again replaces its adapter here, whereas Prism throws
        /// InvalidOperationException when the type already has a mapping.
        /// </summary>
        public void RegisterMapping(Type controlType, IRegionAdapter adapter) => _mappings[controlType] = adapter;

        /// <summary>The adapter of the type or of its nearest base type that has one.</summary>
        public IRegionAdapter GetMapping(Type controlType)
        {
            for (var type = controlType; type != null; type = type.BaseType)
            {
                if (_mappings.TryGetValue(type, out var adapter)) return adapter;
            }
            throw new KeyNotFoundException("No region adapter for " + controlType + ".");
        }
    }

    public abstract class RegionAdapterBase<T> : IRegionAdapter where T : class
    {
        public IRegion Initialize(object regionTarget, string regionName)
        {
            var region = CreateRegion();
            region.Name = regionName;
            Adapt(region, (T)regionTarget);
            return region;
        }

        protected abstract void Adapt(IRegion region, T regionTarget);
        protected abstract IRegion CreateRegion();
    }

    /// <summary>Shows the region's views as the items of the host.</summary>
    public class ItemsControlRegionAdapter : RegionAdapterBase<ItemsControl>
    {
        /// <summary>
        /// This stub overwrites any ItemsSource and drops items declared on the host, whereas Prism
        /// throws when ItemsSource is already set and moves existing items into the region.
        /// </summary>
        protected override void Adapt(IRegion region, ItemsControl regionTarget) => regionTarget.ItemsSource = region.Views;
        protected override IRegion CreateRegion() => new Region();
    }

    /// <summary>Shows the views as the host's items; the selected item is the one active view.</summary>
    public class SelectorRegionAdapter : RegionAdapterBase<Selector>
    {
        protected override void Adapt(IRegion region, Selector regionTarget)
        {
            regionTarget.ItemsSource = region.Views;
            regionTarget.SelectionChanged += (s, e) =>
            {
                if (e.OriginalSource == regionTarget && regionTarget.SelectedItem != null && region.Views.Contains(regionTarget.SelectedItem))
                    region.Activate(regionTarget.SelectedItem);
            };
            region.ActiveViews.CollectionChanged += (s, e) =>
            {
                var active = region.ActiveViews.FirstOrDefault();
                if (active != null && !Equals(regionTarget.SelectedItem, active)) regionTarget.SelectedItem = active;
            };
        }

        protected override IRegion CreateRegion() => new Region { SingleActiveView = true };
    }

    /// <summary>Shows the one active view as the host's content; the first view added becomes active.</summary>
    public class ContentControlRegionAdapter : RegionAdapterBase<ContentControl>
    {
        protected override void Adapt(IRegion region, ContentControl regionTarget)
        {
            // Any content the host already has is simply replaced here, whereas Prism throws
            // InvalidOperationException when the ContentControl has content or a bound Content.
            region.ActiveViews.CollectionChanged += (s, e) => regionTarget.Content = region.ActiveViews.FirstOrDefault();
            region.Views.CollectionChanged += (s, e) =>
            {
                if (!region.ActiveViews.Any() && region.Views.Any()) region.Activate(region.Views.First());
            };
        }

        protected override IRegion CreateRegion() => new Region { SingleActiveView = true };
    }
}

namespace Microsoft.Practices.Prism.Regions.Behaviors
{
    /// <summary>A region behavior that is given the control hosting its region before it is attached.</summary>
    public interface IHostAwareRegionBehavior : IRegionBehavior
    {
        DependencyObject HostControl { get; set; }
    }
}
