/*
 * Metadata view giving the region a dynamic tab targets.
 */
namespace Soltenor.Presentation.PrismExtensions.DynamicTabs
{
    public interface IDynamicView
    {
        string RegionName { get; }
    }
}
