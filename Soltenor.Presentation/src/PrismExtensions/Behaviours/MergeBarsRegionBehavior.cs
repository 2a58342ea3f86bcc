/*
 * Merges DevExpress bars from each view's own BarManager into the BarManager above the region's
 * host control, pairing bars by name, and unmerges them when the view unloads. HostControl must be
 * set before OnAttach; with no host, or no BarManager above it, the behavior attaches nothing.
 * OnAttach picks the outermost such manager, hooks Loaded and Unloaded on the existing views, and
 * hooks views added later through the region's view collection.
 */
using DevExpress.Xpf.Bars;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Regions.Behaviors;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;

namespace Soltenor.Presentation.PrismExtensions.Behaviours
{
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class MergeBarsRegionBehavior : RegionBehavior, IHostAwareRegionBehavior
    {
        /// <summary>
        /// Set through HostControl before the behavior is attached.
        /// </summary>
        private DependencyObject _hostTabControl;
        private BarManager _barManager;

        #region Overrides

        /// <summary>
        /// Returning early leaves no handlers attached, so the region's views are never merged.
        /// </summary>
        protected override void OnAttach()
        {
            if (_hostTabControl == null)
            {
                return;
            }

            var barManagers = GetParentBarManagers(_hostTabControl);
            if (barManagers.Length == 0)
            {
                return;
            }

            // After the reversal in GetParentBarManagers, index 0 is the outermost ancestor
            // manager.
            this._barManager = barManagers[0];

            Subscribe(Region.Views.ToArray());

            ((INotifyCollectionChanged)Region.Views).CollectionChanged += (sender, args) =>
            {
                // NewItems or OldItems can be null depending on the change, which Subscribe and
                // Unsubscribe ignore.
                Subscribe(args.NewItems);
                Unsubscribe(args.OldItems);
            };
        }

        #endregion

        #region Implementation

        private void Subscribe(IList objects)
        {
            if (objects == null)
            {
                return;
            }

            // Only FrameworkElement views raise Loaded and Unloaded; other view types are skipped.
            foreach (var element in objects.OfType<FrameworkElement>().ToArray())
            {
                element.Loaded += MergeOnLoaded;
                element.Unloaded += MergeOnUnloaded;
            }
        }

        private void Unsubscribe(IList objects)
        {
            if (objects == null)
            {
                return;
            }

            foreach (var element in objects.OfType<FrameworkElement>().ToArray())
            {
                element.Loaded -= MergeOnLoaded;
                element.Unloaded -= MergeOnUnloaded;
            }
        }

        private void MergeOnLoaded(object sender, RoutedEventArgs e)
        {
            // The merge runs on every Loaded event, so a view that reloads is merged again.
            var barManager = GetChildBarManager((DependencyObject)sender);
            if (barManager == null)
            {
                return;
            }

            // Bars with no same-named partner in the other manager are left as they are.
            foreach (var pair in MapBarsByName(_barManager, barManager))
            {
                pair.Item1.Merge(pair.Item2);
            }
        }

        private void MergeOnUnloaded(object sender, RoutedEventArgs e)
        {
            var barManager = GetChildBarManager((DependencyObject)sender);
            if (barManager == null)
            {
                return;
            }

            foreach (var pair in MapBarsByName(_barManager, barManager))
            {
                pair.Item1.UnMerge(pair.Item2);
            }
        }

        /// <summary>
        /// Follows the logical tree only while each level has exactly one child; for example, view
        /// to Grid to BarManager is found, but a Grid with two children stops the search with null.
        /// </summary>
        private static BarManager GetChildBarManager(DependencyObject view)
        {
            if (view is null)
            {
                return null;
            }

            if (view is BarManager result)
            {
                return result;
            }

            var children = LogicalTreeHelper.GetChildren(view).OfType<DependencyObject>().ToArray();
            if (children.Length == 1)
            {
                return GetChildBarManager(children[0]);
            }

            return null;
        }

        /// <summary>
        /// Walks logical parents from d itself upward, collecting every BarManager, then reverses
        /// the list so the outermost comes first.
        /// </summary>
        private static BarManager[] GetParentBarManagers(DependencyObject d)
        {
            var collection = new List<BarManager>();
            for (DependencyObject current = d; current != null; current = LogicalTreeHelper.GetParent(current))
            {
                if (current is BarManager manager)
                {
                    collection.Add(manager);
                }
            }

            collection.Reverse();

            return collection.ToArray();
        }

        private static IEnumerable<Tuple<Bar, Bar>> MapBarsByName(BarManager first, BarManager second)
        {
            // Inner join on Name: duplicate names give one pair for each matching combination.
            return first.Bars.Join(second.Bars, b1 => b1.Name, b2 => b2.Name, (b1, b2) => new Tuple<Bar, Bar>(b1, b2));
        }

        #endregion


        #region IHostAwareRegionBehavior Implementation

        /// <summary>
        /// Set by the region host before OnAttach runs.
        /// </summary>
        public DependencyObject HostControl { get => this._hostTabControl; set => this._hostTabControl = value; }

        #endregion
    }
}
