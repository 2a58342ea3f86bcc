using System;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Regions;
using Soltenor.Presentation.PrismExtensions.StaticTabs;

namespace Soltenor.Presentation.PrismExtensions.Behaviours
{
    /// <summary>
    /// Adds in the view any view exported with the RegionName metadata matching this region.
    /// </summary>
    [Export(typeof(AutoPopulateExportedViewsBehavior)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class AutoPopulateExportedViewsBehavior : RegionBehavior, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Called both on attach and after imports, since either may happen first; each call
        /// returns early while Region is null.
        /// </summary>
        protected override void OnAttach()
        {
            AddRegisteredViews();
        }

        public void OnImportsSatisfied()
        {
            AddRegisteredViews();
        }

        private void AddRegisteredViews()
        {
            if (Region is null)
            {
                return;
            }

            foreach (var exportFactory in RegisteredViews)
            {
                if (exportFactory.Metadata.RegionName != Region.Name)
                {
                    continue;
                }

                var view = exportFactory.Value;
                // Prevents duplicates when recomposition runs this again over views already added.
                if (Region.Views.Contains(view))
                {
                    continue;
                }

                // Views that report themselves hidden are skipped, but are added by a later
                // recomposition once visible.
                if (view is IVisibilityInRegion { IsVisible: false })
                {
                    continue;
                }

                Region.Add(view);
            }
        }

        /// <summary>
        /// Lazily exported views registered on any region which will be populated in this region.
        /// </summary>
        [ImportMany(AllowRecomposition = true)]
        public Lazy<object, IViewRegionRegistration>[] RegisteredViews { get; set; }
    }
}
