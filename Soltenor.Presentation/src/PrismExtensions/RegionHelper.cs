/*
 * Static helpers over Prism regions, reading the region manager from the service locator whenever
 * no manager is given.
 */
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;
using System.Linq;

namespace Soltenor.Presentation.PrismExtensions
{
    public static class RegionHelper
    {
        private static IRegionManager RegionManager
        {
            // Resolved again on each access rather than cached.
            get { return ServiceLocator.Current.GetInstance<IRegionManager>(); }
        }

        public static bool IsViewActiveInRegion(object view, string regionName)
        {
            return RegionManager.Regions[regionName].ActiveViews.Contains(view);
        }

        public static void ActivateViewInRegion(IRegionManager regionManager, string regionName, System.Type viewType)
        {
            regionManager = regionManager ?? RegionManager;
            var region = regionManager.Regions[regionName];
            // Matches the exact runtime type only, so subclasses are not found; with no match,
            // null is passed to Activate.
            var view = region.Views.FirstOrDefault(z => z.GetType() == viewType);
            region.Activate(view);
        }
    }
}
