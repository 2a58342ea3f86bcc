/*
 * Left collapses and Right expands the focused master row, and every change of focused row expands
 * the newly focused row.
 */
using System.Windows.Input;
using DevExpress.Xpf.Grid;

namespace Soltenor.Presentation.UI.DevExpress.Behaviours;

public class OpenMasterRowBehavior : Microsoft.Xaml.Behaviors.Behavior<GridControl>
{
    protected override void OnAttached()
    {
        AssociatedObject.PreviewKeyDown += (o, arg) =>
        {
            ChangeRowState(arg);
        };
        AssociatedObject.View.FocusedRowHandleChanged += (o, e) =>
        {
            OpenError();
        };
    }

    private void ChangeRowState(KeyEventArgs arg)
    {
        // Other keys fall through, and the event is not marked handled, so the grid still
        // processes the arrow keys as well.
        switch (arg.Key)
        {
            case Key.Left:
                AssociatedObject.CollapseMasterRow(AssociatedObject.View.FocusedRowHandle);
                break;
            case Key.Right:
                AssociatedObject.ExpandMasterRow(AssociatedObject.View.FocusedRowHandle);
                break;
        }
    }

    private void OpenError()
    {
        if (AssociatedObject != null)
        {
            AssociatedObject.ExpandMasterRow(AssociatedObject.View.FocusedRowHandle);
        }
    }
}
