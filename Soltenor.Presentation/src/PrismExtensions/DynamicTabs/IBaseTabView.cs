/*
 * Tab view that reports whether it is visible and offers a cleanup hook.
 */
namespace Soltenor.Presentation.PrismExtensions.DynamicTabs
{
    public interface IBaseTabView
    {
        bool IsViewVisible { get; }

        void Cleanup();
    }
}
