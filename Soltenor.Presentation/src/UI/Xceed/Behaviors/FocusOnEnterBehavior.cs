/*
 * Turns a plain Enter key press on an Xceed DataGrid into a jump to the translation-unit editor
 * linked to the grid through an attached property.
 */
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using Soltenor.Presentation.UI.AttachedProperties;
using Soltenor.Presentation.CustomControls;
using Xceed.Wpf.DataGrid;

namespace Soltenor.Presentation.UI.Xceed.Behaviors
{
    public class FocusOnEnterBehavior : Behavior<DataGridControl>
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

        private void PreviewKeyDown(object sender, KeyEventArgs args)
        {
            // Enter combined with any modifier, and every other key, passes through to the grid
            // unchanged.
            if (args.Key != Key.Return || args.KeyboardDevice.Modifiers != ModifierKeys.None)
            {
                return;
            }

            var editor = SegmentEditorAttached.GetRelatedTuEditor(AssociatedObject) as TuEditor;
            if (editor != null)
            {
                editor.Focus();
            }

            // The key is marked handled even when no editor is linked, so a plain Enter never
            // reaches the grid's own handling.
            args.Handled = true;
        }
    }
}
