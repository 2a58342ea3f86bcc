/*
 * Each left mouse press on the table view toggles the focused row between expanded and collapsed
 * as a group row.
 */
using DevExpress.Xpf.Grid;

namespace Soltenor.Presentation.UI.DevExpress.Behaviours;

public class OpenGroupRowOnClickBehavior : Microsoft.Xaml.Behaviors.Behavior<TableView>
{
    protected override void OnAttached()
    {
        AssociatedObject.MouseLeftButtonDown += (o, e) =>
        {
            OpenGroupRow();
        };
    }

    private void OpenGroupRow()
    {
        var row = AssociatedObject.FocusedRowHandle;
        // Positive handles return early, so only handles of zero or below reach the toggle; group
        // rows have negative handles.
        if (row > 0)
        {
            return;
        }

        GridControl grid = AssociatedObject.Grid;
        if (grid.IsGroupRowExpanded(row))
        {
            grid.CollapseGroupRow(row);
        }
        else
        {
            grid.ExpandGroupRow(row);
        }
    }
}
