/*
 * Whenever the selection of an Xceed DataGrid changes, opens the details of the newly selected row
 * unless they are already open.
 */
using Microsoft.Xaml.Behaviors;
using System;
using Xceed.Wpf.DataGrid;

namespace Soltenor.Presentation.UI.Xceed.Behaviors
{
    public class OpenDetailsBehavior : Behavior<DataGridControl>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SelectionChanged += OpenDetails;
        }

        private void OpenDetails(object sender, EventArgs e)
        {
            // A cleared selection raises the event too, and it is ignored here.
            if (AssociatedObject.SelectedItem == null)
            {
                return;
            }

            if (AssociatedObject.AreDetailsExpanded(AssociatedObject.SelectedItem))
            {
                return;
            }

            AssociatedObject.ExpandDetails(AssociatedObject.SelectedItem);
        }

        protected override void OnDetaching()
        {
            AssociatedObject.SelectionChanged -= OpenDetails;
            base.OnDetaching();
        }
    }
}
