/*
 * After each grouping pass, expands the grid's first group row and first master row, so the top of
 * the grid opens with its details visible.
 */
using DevExpress.Xpf.Grid;
using System.Windows;

namespace Soltenor.Presentation.UI.DevExpress.Behaviours
{
    public class ExpandFirstGridRowBehavior : Microsoft.Xaml.Behaviors.Behavior<GridControl>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.EndGrouping += ExpandFirstGridRow;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.EndGrouping -= ExpandFirstGridRow;
            base.OnDetaching();
        }

        private void ExpandFirstGridRow(object sender, RoutedEventArgs routedEventArgs)
        {
            // An empty grid is skipped. Here -1 is the handle of the first group row and 0 is the
            // handle of the first data row.
            if (AssociatedObject.VisibleRowCount > 0)
            {
                AssociatedObject.ExpandGroupRow(-1);
                AssociatedObject.ExpandMasterRow(0);
            }
        }
    }
}
