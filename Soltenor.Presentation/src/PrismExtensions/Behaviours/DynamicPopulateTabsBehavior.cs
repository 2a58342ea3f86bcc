using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Presentation.PrismExtensions.DynamicTabs;
using Soltenor.Presentation.Report.ViewModels;

namespace Soltenor.Presentation.PrismExtensions.Behaviours
{
    /// <summary>
    /// Adds in the view any tab view exported with the RegionName metadata matching this region, and adds
    /// views whose view model becomes visible later on.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class DynamicPopulateTabsBehavior : RegionBehavior
    {
        // Keep track of loaded views by region, in order to support clearing the region on cleanup
        private static readonly Dictionary<string, IBaseTabView[]> LoadedViewsByRegionName =
            new Dictionary<string, IBaseTabView[]>();

        /// <summary>
        /// Kept so visibility changes and cleanup can find the same view instances that were
        /// imported.
        /// </summary>
        private Lazy<IBaseTabView, IDynamicView>[] _allViews;

        protected override void OnAttach()
        {
            AddRegisteredViews();
        }

        private void AddRegisteredViews()
        {
            if (Region is null)
            {
                return;
            }

            // Get the imported views and subscribe to data contexts
            // We use an intermediate wrapper so that the view import which is not tied to a region doesn't trigger the
            // behavior on itself
            _allViews = ServiceLocator.Current.GetInstance<Intermediate>().Views;

            var newViews = new List<IBaseTabView>();
            foreach (var view in _allViews)
            {
                if (view.Metadata.RegionName != Region.Name)
                {
                    continue;
                }

                if (view.Value is IDynamicVisibilityTabView dynamicVisibilityTabView
                    && dynamicVisibilityTabView.ViewModel != null)
                {
                    // Removing first keeps a handler from being attached twice to the same view
                    // model.
                    dynamicVisibilityTabView.ViewModel.PropertyChanged -= OnTabVisibilityChanged;
                    dynamicVisibilityTabView.ViewModel.PropertyChanged += OnTabVisibilityChanged;
                }

                // Hidden views still stay subscribed, so they are added once their view model
                // becomes visible.
                if (view.Value.IsViewVisible)
                {
                    newViews.Add(view.Value);
                }
            }

            foreach (var view in newViews)
            {
                Region.Add(view);
            }

            // Save the loaded views
            LoadedViewsByRegionName[Region.Name] = newViews.ToArray();
        }

        private void OnTabVisibilityChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(TabViewModel.IsVisible))
            {
                return;
            }

            if (!(sender is TabViewModel tabViewModel) || Region is null || _allViews is null)
            {
                return;
            }

            var app = System.Windows.Application.Current;
            if (app == null)
            {
                return;
            }

            var dispatcher = app.Dispatcher;
            if (dispatcher == null)
            {
                return;
            }

            // PropertyChanged can come from a worker thread; region changes are re-posted to the
            // UI dispatcher.
            if (!dispatcher.CheckAccess())
            {
                dispatcher.BeginInvoke(new Action(
                    () =>
                    {
                        OnTabVisibilityChanged(sender, e);
                    }));
                return;
            }

            foreach (var view in _allViews)
            {
                if (view.Metadata.RegionName != Region.Name)
                {
                    continue;
                }

                var value = view.Value;
                var dynamicVisibilityTabView = value as IDynamicVisibilityTabView;
                if (!ReferenceEquals(dynamicVisibilityTabView?.ViewModel, tabViewModel))
                {
                    continue;
                }

                // Only additions happen here; a tab turning invisible is not removed from the
                // region.
                if (tabViewModel.IsVisible && !Region.Views.Contains(value))
                {
                    Region.Add(value);
                }
                break;
            }
        }

        public void CleanupViews()
        {
            if (Region is null)
            {
                return;
            }

            if (_allViews != null)
            {
                foreach (var view in _allViews)
                {
                    // Skipping views never created avoids building a view just to clean it up.
                    if (view.Metadata.RegionName != Region.Name || !view.IsValueCreated)
                    {
                        continue;
                    }

                    var regionView = view.Value;
                    if (regionView is IDynamicVisibilityTabView dynamicVisibilityTabView
                        && dynamicVisibilityTabView.ViewModel != null)
                    {
                        dynamicVisibilityTabView.ViewModel.PropertyChanged -= OnTabVisibilityChanged;
                        (dynamicVisibilityTabView.ViewModel as IDisposable)?.Dispose();
                    }

                    regionView.Cleanup();
                }
            }

            LoadedViewsByRegionName.Remove(Region.Name);
        }

        // Uses an intermediate exporter so the behavior can be registered as a global region behavior directly, but
        // will only be triggered by explicit import in the behavior itself
        [Export, PartCreationPolicy(CreationPolicy.NonShared)]
        public class Intermediate
        {
            /// <summary>
            /// NonShared required so each import gets its own views rather than container-wide
            /// singletons.
            /// </summary>
            [ImportMany(RequiredCreationPolicy = CreationPolicy.NonShared)]
            public Lazy<IBaseTabView, IDynamicView>[] Views { get; set; }
        }
    }
}
