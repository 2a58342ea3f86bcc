/*
 * Stops Ctrl+Shift+Space key-down events from reaching the base TableView's preview handling;
 * every other key is passed through unchanged.
 */
using System.Windows.Input;
using DevExpress.Xpf.Grid;

namespace Soltenor.Presentation.CustomControls
{
    /// <summary>
    /// Fixes https://supportcenter.devexpress.com/ticket/details/t767488/patterneditclearorspace-eating-non-braking-spaces
    /// </summary>
    public class DoNotSupressNonBreakingSpaceTableView : TableView
    {
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (!(e.KeyboardDevice.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift) && e.Key == Key.Space))
            {
                base.OnPreviewKeyDown(e);
            }
        }
    }
}
