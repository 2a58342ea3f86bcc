/*
 * When focus moves to another view of a master-detail grid, the master grid selects the row that
 * owns that detail, and the detail grid selects its focused row.
 */
using DevExpress.Xpf.Grid;

namespace Soltenor.Presentation.UI.DevExpress.Behaviours;

public class AutoUpdateSelectedItemBehavior : Microsoft.Xaml.Behaviors.Behavior<GridControl>
{
    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.View.FocusedViewChanged += (o, e) =>
        {
            UpdateSelectedItem(e.NewView.DataControl);
        };
    }

    private static void UpdateSelectedItem(DataControlBase control)
    {
        var grid = (GridControl)control;
        var handle = grid.GetMasterRowHandle();
        if ((int.MinValue != handle))
        {
            var masterGrid = grid.GetMasterGrid();
            masterGrid.SelectedItem = masterGrid.GetRow(handle);

            var focusedItem = grid.GetFocusedRow();

            // Clearing first makes the assignment below a real change even when the focused row is
            // already selected, so bindings are notified again.
            if (grid.SelectedItem == focusedItem)
            {
                grid.SelectedItem = null;
            }

            grid.SelectedItem = focusedItem;
        }
    }
}
