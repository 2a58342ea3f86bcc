/*
 * Pressing Enter with no modifier keys in the grid moves keyboard focus to the segment editor
 * linked to the grid through an attached property.
 */
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using Soltenor.Presentation.CustomControls;
using Soltenor.Presentation.UI.AttachedProperties;

namespace Soltenor.Presentation.UI.DevExpress.Behaviours;

public class FocusOnEnterBehavior : Microsoft.Xaml.Behaviors.Behavior<GridControl>
{
    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.PreviewKeyDown += PreviewKeyDown;
    }

    protected override void OnDetaching()
    {
        AssociatedObject.PreviewKeyDown -= PreviewKeyDown;
        base.OnDetaching();
    }

    private void PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Return || e.KeyboardDevice.Modifiers != default)
        {
            return;
        }

        if (SegmentEditorAttached.GetRelatedTuEditor(AssociatedObject) is TuEditor editor)
        {
            editor.Focus();
        }

        // The key is marked handled even when no editor is linked, so the grid does not act on a
        // plain Enter. As a preview handler, this runs before the grid's own key handling.
        e.Handled = true;
    }
}
