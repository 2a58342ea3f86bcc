/*
 * Moves focus to the last grid row and opens its editor whenever the grid's item collection
 * changes. Subscription takes two steps: each ItemsSource change hooks CollectionChanged on the
 * new source. That source must be an ObservableCollection of DigitText, or the cast throws.
 */
using System.Collections.ObjectModel;
using DevExpress.Xpf.Grid;
using Microsoft.Xaml.Behaviors;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Utilities.Logs;

namespace Soltenor.Presentation.UI.Behaviours
{
    public class FocusLastRowBehavior : Behavior<TableView>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Grid.ItemsSourceChanged += (o, e) => { ItemsSourceChanged(); };
        }

        private void ItemsSourceChanged()
        {
            var collection = (ObservableCollection<DigitText>)AssociatedObject.Grid.ItemsSource;
            collection.CollectionChanged += (o, arg) => { FocusLastRow(); };
        }

        private void FocusLastRow()
        {
            // Queued on the dispatcher so the grid has processed the collection change before the
            // move. Exceptions are logged and swallowed.
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                try
                {
                    AssociatedObject.MoveLastRow();
                    AssociatedObject.ShowEditor();
                }
                catch (System.Exception e)
                {
                    CrashFileLogger.LogToFile(e, "FocusLastRowBehavior.FocusLastRow");
                }
            }));
        }
    }
}
