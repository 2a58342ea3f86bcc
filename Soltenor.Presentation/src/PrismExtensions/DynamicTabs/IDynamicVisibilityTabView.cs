/*
 * Base tab view that also exposes its report TabViewModel.
 */
using Soltenor.Presentation.Report.ViewModels;

namespace Soltenor.Presentation.PrismExtensions.DynamicTabs
{
    public interface IDynamicVisibilityTabView : IBaseTabView
    {
        TabViewModel ViewModel { get; }
    }
}
