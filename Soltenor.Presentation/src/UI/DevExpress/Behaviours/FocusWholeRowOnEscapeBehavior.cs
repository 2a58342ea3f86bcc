/*
 * Pressing Escape with no modifier keys moves keyboard focus downward from the grid's view.
 */
using System.Windows.Input;
using DevExpress.Xpf.Grid;

namespace Soltenor.Presentation.UI.DevExpress.Behaviours;

public class FocusWholeRowOnEscapeBehavior : Microsoft.Xaml.Behaviors.Behavior<GridControl>
{
    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.KeyDown += FocusWholeRow;
    }

    protected override void OnDetaching()
    {
        AssociatedObject.KeyDown -= FocusWholeRow;
        base.OnDetaching();
    }

    private void FocusWholeRow(object sender, KeyEventArgs args)
    {
        if (args.Key != Key.Escape || args.KeyboardDevice.Modifiers != default)
        {
            return;
        }
            
        // This listens to the bubbling KeyDown event, so an editor that handles Escape itself
        // stops this from running. The key is left unhandled.
        AssociatedObject.View.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
    }
}
