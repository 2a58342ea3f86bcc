/*
 * Defines an attached bool for a GridColumn. When it is true, the column's TableView is hooked so
 * that every CellValueChanging calls PostEditor, which pushes the editor value as it changes;
 * setting it false unhooks the view. The handler is attached to the whole view, so it fires for a
 * change in any of that view's columns.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using DevExpress.Xpf.Grid;

namespace Soltenor.Presentation.UI.DevExpress.Behaviours
{
    public static class PropertyChangedUpdateTriggerBehaviour
    {

        public static readonly DependencyProperty CommitOnValueChangedProperty =
            DependencyProperty.RegisterAttached("CommitOnValueChanged", typeof(bool),
                typeof(PropertyChangedUpdateTriggerBehaviour),
                new PropertyMetadata(CommitOnValueChangedPropertyChanged));

        public static void SetCommitOnValueChanged(GridColumn element, bool value)
        {
            element.SetValue(CommitOnValueChangedProperty, value);
        }

        public static bool GetCommitOnValueChanged(GridColumn element)
        {
            return (bool)element.GetValue(CommitOnValueChangedProperty);
        }

        private static void CommitOnValueChangedPropertyChanged(DependencyObject source,
            DependencyPropertyChangedEventArgs e)
        {
            // Columns not yet attached to a view have the setting applied once loading has run.
            if (source is GridColumn gridColumn)
            {
                bool subscribe = (bool)e.NewValue;
                if (gridColumn.View != null)
                {
                    ToggleCellValueChanging(gridColumn, subscribe);
                }
                else
                {
                    // The retry is made only once: if View is still null after it, nothing is
                    // hooked and the setting stays without effect.
                    gridColumn.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
                    {
                        if (gridColumn.View != null) ToggleCellValueChanging(gridColumn, subscribe);
                    }));
                }
            }
        }

        private static void ToggleCellValueChanging(GridColumn col, bool subscribe)
        {
            // Views other than TableView are neither hooked nor unhooked.
            if (col.View is TableView tableView)
            {
                if (subscribe) tableView.CellValueChanging += ViewCellValueChanging;
                else tableView.CellValueChanging -= ViewCellValueChanging;
            }
        }

        /// <summary>
        /// sender is the TableView that raised the event, so PostEditor commits the editor that is
        /// open in that view.
        /// </summary>
        private static void ViewCellValueChanging(object sender, CellValueChangedEventArgs e)
        {
            if (sender is TableView tableView)
            {
                tableView.PostEditor();
            }
        }

    }
}
