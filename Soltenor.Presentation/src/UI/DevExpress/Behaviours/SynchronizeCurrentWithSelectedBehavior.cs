/*
 * Keeps the grid's selected item equal to its current item by copying CurrentItem into
 * SelectedItem on every CurrentItemChanged, and stops doing so once the behavior detaches.
 */
using DevExpress.Xpf.Grid;
using Microsoft.Xaml.Behaviors;

namespace Soltenor.Presentation.UI.DevExpress.Behaviours
{
    public class SynchronizeCurrentWithSelectedBehavior : Behavior<GridControl>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.CurrentItemChanged += OnCurrentChanged;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.CurrentItemChanged -= OnCurrentChanged;
            base.OnDetaching();
        }

        private void OnCurrentChanged(object sender, CurrentItemChangedEventArgs args)
        {
            AssociatedObject.SelectedItem = AssociatedObject.CurrentItem;
        }
    }
}
