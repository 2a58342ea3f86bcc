/*
 * Adds an attached bool for grid columns: while it is true, each change to a cell in that column
 * is posted at once instead of when editing ends. Setting it attaches a shared handler to the
 * CellValueChanging event of the column's table view, and clearing it detaches the handler.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using DevExpress.Xpf.Grid;

namespace Soltenor.Presentation.UI.Helpers;

public class DevCellViewSourceTriggerHelper
{
    public static readonly DependencyProperty PropertyChangedProperty =
        DependencyProperty.RegisterAttached(
            name: "PropertyChanged",
            propertyType: typeof(bool),
            ownerType: typeof(DevCellViewSourceTriggerHelper),
            defaultMetadata: new PropertyMetadata(propertyChangedCallback: OnPropertyChanged)
        );

    public static void SetPropertyChanged(GridColumn element, bool value) => element.SetValue(dp: PropertyChangedProperty, value: value);

    public static bool GetPropertyChanged(GridColumn element) => (bool)element.GetValue(dp: PropertyChangedProperty);

    private static void OnPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
        GridColumn col = (GridColumn)source;
        if (col.View == null)
        {
            // When the column has no View yet, the toggle is queued on the current dispatcher, so
            // it runs later, when the column may belong to a view.
            Dispatcher.CurrentDispatcher.BeginInvoke(method: new Action<GridColumn, bool>(ToggleCellValueChanging), args: new object[] { col, (bool)e.NewValue });
        }
        else
        {
            ToggleCellValueChanging(col: col, subscribe: (bool)e.NewValue);
        }
    }

    private static void ToggleCellValueChanging(GridColumn col, bool subscribe)
    {
        if (col.View is not TableView view)
        {
            return;
        }

        if (subscribe)
        {
            view.CellValueChanging += ViewCellValueChanging;
        }
        else
        {
            view.CellValueChanging -= ViewCellValueChanging;
        }
    }

    private static void ViewCellValueChanging(object sender, CellValueChangedEventArgs e)
    {
        TableView view = (TableView)sender;
        // One handler serves all flagged columns of the view, so the changing column's own flag
        // decides whether the editor is posted.
        if ((bool)e.Column.GetValue(dp: PropertyChangedProperty))
        {
            view.PostEditor();
        }
    }
}
