/*
 * Metadata naming a view's target region, plus a flag a view exposes to stay out of it.
 */
namespace Soltenor.Presentation.PrismExtensions.StaticTabs
{
    public interface IViewRegionRegistration
    {
        string RegionName { get; }
    }

    public interface IVisibilityInRegion
    {
        bool IsVisible { get; }
    }
}
