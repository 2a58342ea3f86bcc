using System.Linq;
using System.Windows;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;

namespace Soltenor.Presentation.UI.Tabs
{
    /// <summary>
    /// Merges the bars of the BarManagers found in the tab items' content into the host's BarManager.
    /// When a tab view is loaded its bars are merged into the host bars of the same name; when it is
    /// unloaded or removed they are unmerged again.
    /// </summary>
    public static class MergeTabBars
    {
        /// <summary>
        /// Setting this to true on a DXTabControl starts a Merger. Any other element type, or a
        /// value of false, is ignored.
        /// </summary>
        public static readonly DependencyProperty EnabledProperty =
            DependencyProperty.RegisterAttached("Enabled", typeof(bool), typeof(MergeTabBars),
                new PropertyMetadata(false, OnEnabledChanged));

        public static void SetEnabled(DependencyObject element, bool value)
        {
            element.SetValue(EnabledProperty, value);
        }

        public static bool GetEnabled(DependencyObject element)
        {
            return ((bool)(element.GetValue(EnabledProperty)));
        }

        private static void OnEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // No reference is kept here because the tab control's event handlers keep the Merger
            // alive.
            if (d is DXTabControl tabControl && (bool)e.NewValue)
                new Merger(tabControl);
        }

        private sealed class Merger
        {
            private readonly DXTabControl _tabControl;

            private BarManager _parentBarManager;

            private readonly System.Collections.Generic.HashSet<FrameworkElement> _subscribed = new System.Collections.Generic.HashSet<FrameworkElement>();

            private readonly System.Collections.Generic.HashSet<FrameworkElement> _merged = new System.Collections.Generic.HashSet<FrameworkElement>();

            public Merger(DXTabControl tabControl)
            {
                _tabControl = tabControl;
                _tabControl.Items.CollectionChanged += OnItemsChanged;
                // The tab items may be added before the host (and its BarManager) are fully into the
                // tree, so defer the BarManager lookup until the tab control loads.
                _tabControl.Loaded += OnTabControlLoaded;
            }

            private void OnTabControlLoaded(object sender, RoutedEventArgs e)
            {
                // The lookup runs only once, so the handler removes itself before doing it.
                _tabControl.Loaded -= OnTabControlLoaded;
                // The list is ordered root first, so the outermost BarManager in the logical tree
                // becomes the merge target. The walk starts at the tab control itself.
                _parentBarManager = GetParentBarManagers(_tabControl).FirstOrDefault();

                // Without a host BarManager nothing can ever be merged, so every handler is
                // dropped and this merger goes inert.
                if (_parentBarManager == null)
                {
                    _tabControl.Items.CollectionChanged -= OnItemsChanged;

                    foreach (var view in _subscribed)
                    {
                        view.Loaded -= OnViewLoaded;
                        view.Unloaded -= OnViewUnloaded;
                    }

                    _subscribed.Clear();

                    return;
                }

                // Items added before load were only subscribed, not merged, because
                // _parentBarManager was still null.
                SyncItems();

                // Merge views that were already loaded before the host BarManager was known.
                foreach (var view in _subscribed.Where(v => v.IsLoaded).ToList())
                    MergeView(view);
            }

            private void OnItemsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
            {
                SyncItems();
            }

            private void SyncItems()
            {
                // This is a full diff against the current items, so Reset and bulk changes need no
                // special handling. Items that are not FrameworkElements are ignored.
                var current = new System.Collections.Generic.HashSet<FrameworkElement>(
                    _tabControl.Items.OfType<FrameworkElement>());

                // Unsubscribe from items that were removed.
                foreach (var view in _subscribed.Where(v => !current.Contains(v)).ToList())
                {
                    // Unmerge runs while the view is still known, so the host bars drop this
                    // view's bars before it is forgotten.
                    UnmergeView(view);
                    _subscribed.Remove(view);

                    view.Loaded -= OnViewLoaded;
                    view.Unloaded -= OnViewUnloaded;
                }

                // Subscribe to newly added items.
                foreach (var view in current)
                {
                    // Add returns false for views that are already tracked, so repeated syncs
                    // never subscribe twice.
                    if (_subscribed.Add(view))
                    {
                        view.Loaded += OnViewLoaded;
                        view.Unloaded += OnViewUnloaded;

                        if (view.IsLoaded)
                            MergeView(view);
                    }
                }
            }

            private void OnViewLoaded(object sender, RoutedEventArgs e)
            {
                MergeView((FrameworkElement)sender);
            }

            private void OnViewUnloaded(object sender, RoutedEventArgs e)
            {
                UnmergeView((FrameworkElement)sender);
            }

            private void MergeView(FrameworkElement view)
            {
                // Don't merge twice.
                if (_parentBarManager == null || _merged.Contains(view))
                    return;

                var childBarManager = GetChildBarManager(view);

                if (childBarManager == null)
                    return;

                // Only bars whose Name matches on both sides are merged, and child bars with no
                // host counterpart stay put. Duplicate names give every matching pairing.
                foreach (var pair in MapBarsByName(_parentBarManager, childBarManager))
                    pair.Item1.Merge(pair.Item2);

                _merged.Add(view);
            }

            private void UnmergeView(FrameworkElement view)
            {
                // Don't unmerge if wasn't merged.
                if (!_merged.Remove(view))
                    return;

                // The merged mark has already been removed at this point, even if no child
                // BarManager is found below.
                var childBarManager = GetChildBarManager(view);

                if (childBarManager == null)
                    return;

                foreach (var pair in MapBarsByName(_parentBarManager, childBarManager))
                    pair.Item1.UnMerge(pair.Item2);
            }

            /// <summary>
            /// Finds a BarManager in the view itself or down its logical tree, following only
            /// elements that have exactly one logical child.
            /// </summary>
            private static BarManager GetChildBarManager(DependencyObject view)
            {
                if (view == null)
                    return null;

                if (view is BarManager barManager)
                    return barManager;

                // Zero or several logical children end the search. For example, a panel holding a
                // BarManager and a sibling returns null.
                var children = LogicalTreeHelper.GetChildren(view).OfType<DependencyObject>().ToArray();

                if (children.Length != 1)
                    return null;

                return GetChildBarManager(children[0]);
            }

            /// <summary>
            /// Collects the BarManagers up the logical tree, ordered from the root down to the element itself.
            /// </summary>
            private static BarManager[] GetParentBarManagers(DependencyObject d)
            {
                var result = new System.Collections.Generic.List<BarManager>();
            
                // The walk starts at d itself, so d is included when it is a BarManager.
                for (var node = d; node != null; node = LogicalTreeHelper.GetParent(node))
                {
                    if (node is BarManager barManager)
                        result.Add(barManager);
                }

                result.Reverse();

                return result.ToArray();
            }

            /// <summary>
            /// Pairs the bars of two BarManagers that have matching names.
            /// </summary>
            private static System.Collections.Generic.IEnumerable<System.Tuple<Bar, Bar>> MapBarsByName(
                BarManager first, BarManager second)
            {
                // This is an inner join. Item1 is always the host bar and Item2 the child bar,
                // which matches the Merge and UnMerge direction.
                return first.Bars.Join(
                    second.Bars, b1 => b1.Name, b2 => b2.Name,
                    (b1, b2) => new System.Tuple<Bar, Bar>(b1, b2));
            }
        }
    }
}
