/*
 * When the grid's editor opens on the new-item row, moves focus back to the first selected row, or
 * to handle -1 if nothing is selected, and reopens the editor there.
 */
using DevExpress.Xpf.Grid;
using Microsoft.Xaml.Behaviors;
using System.Linq;
using Soltenor.Utilities.Logs;

namespace Soltenor.Presentation.UI.Behaviours
{
    public class FocusFirstRowBehavior : Behavior<TableView>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.ShownEditor += (o, args) => { FocusFirstRow(args); };
        }

        private void FocusFirstRow(EditorEventArgs args)
        {
            if (args.RowHandle != GridControl.NewItemRowHandle) 
                return;

            // int.MinValue marks an empty selection, because the plain default of First would be
            // 0, which is a valid row handle.
            var firstRowHandle = AssociatedObject.Grid.GetSelectedRowHandles().DefaultIfEmpty(int.MinValue).First();

            // Deferred through the dispatcher so the moves run after the current ShownEditor
            // handling ends. Failures are logged and not rethrown.
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                try
                {
                    AssociatedObject.MoveLastRow();
                    AssociatedObject.MoveFocusedRow(firstRowHandle == int.MinValue ? -1 : firstRowHandle);
                    AssociatedObject.ShowEditor();
                }
                catch (System.Exception e)
                {
                    CrashFileLogger.LogToFile(e, "FocusFirstRowBehavior.FocusFirstRow");
                }
            }));
        }
    }
}
