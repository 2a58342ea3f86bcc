// Stand-in for DevExpress.Xpf.Grid (DevExpress WPF Data Grid): GridControl, its views (TableView), columns, summaries and event args.
// Rows are the items of ItemsSource in list order: a row handle is the list index (no grouping, no master-detail).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Editors;

namespace DevExpress.Xpf.Grid
{
    public abstract class DataControlBase : Control
    {
        public const int NewItemRowHandle = int.MinValue + 1;
        public const int InvalidRowHandle = int.MinValue;

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(object), typeof(DataControlBase),
            new PropertyMetadata(null, (d, e) => ((DataControlBase)d).ItemsSourceChanged?.Invoke(d, new ItemsSourceChangedEventArgs(e.OldValue, e.NewValue))));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(DataControlBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register(nameof(SelectedItems), typeof(IList), typeof(DataControlBase));
        public static readonly DependencyProperty CurrentItemProperty = DependencyProperty.Register(nameof(CurrentItem), typeof(object), typeof(DataControlBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((DataControlBase)d).CurrentItemChanged?.Invoke(d, new CurrentItemChangedEventArgs(e.OldValue, e.NewValue))));
        public static readonly DependencyProperty FilterStringProperty = DependencyProperty.Register(nameof(FilterString), typeof(string), typeof(DataControlBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DataControlBase)d).RaiseFilterChanged()));
        public static readonly DependencyProperty FilterCriteriaProperty = DependencyProperty.Register(nameof(FilterCriteria), typeof(CriteriaOperator), typeof(DataControlBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DataControlBase)d).RaiseFilterChanged()));

        protected DataControlBase() => SelectedItems = new ObservableCollection<object>();

        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public IList SelectedItems { get => (IList)GetValue(SelectedItemsProperty); set => SetValue(SelectedItemsProperty, value); }
        public object CurrentItem { get => GetValue(CurrentItemProperty); set => SetValue(CurrentItemProperty, value); }
        public string FilterString { get => (string)GetValue(FilterStringProperty); set => SetValue(FilterStringProperty, value); }
        public CriteriaOperator FilterCriteria { get => (CriteriaOperator)GetValue(FilterCriteriaProperty); set => SetValue(FilterCriteriaProperty, value); }

        public event ItemsSourceChangedEventHandler ItemsSourceChanged;
        public event CurrentItemChangedEventHandler CurrentItemChanged;
        public event RoutedEventHandler FilterChanged;

        private void RaiseFilterChanged() => FilterChanged?.Invoke(this, new RoutedEventArgs());

        private IList<object> Rows => (ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();

        public int VisibleRowCount => Rows.Count;
        public bool IsValidRowHandle(int rowHandle) => rowHandle >= 0 && rowHandle < Rows.Count;
        public object GetRow(int rowHandle) => IsValidRowHandle(rowHandle) ? Rows[rowHandle] : null;
        public int GetRowHandleByListIndex(int listIndex) => listIndex;
        public int GetListIndexByRowHandle(int rowHandle) => rowHandle;
        public int GetRowVisibleIndexByHandle(int rowHandle) => rowHandle;

        public int[] GetSelectedRowHandles()
        {
            var rows = Rows;
            var selected = (SelectedItems?.Count ?? 0) > 0 ? SelectedItems.Cast<object>() : SelectedItem == null ? Enumerable.Empty<object>() : new[] { SelectedItem };
            return selected.Select(rows.IndexOf).Where(i => i >= 0).OrderBy(i => i).ToArray();
        }

        public void RefreshRow(int rowHandle) { }
    }

    public class GridControl : DataControlBase
    {
        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register(nameof(View), typeof(GridViewBase), typeof(GridControl),
            new PropertyMetadata(null, (d, e) =>
            {
                if (e.OldValue is DataViewBase old) old.DataControl = null;
                if (e.NewValue is DataViewBase view) view.DataControl = (DataControlBase)d;
            }));

        public GridControl()
        {
            Columns = new GridColumnCollection(this);
            View = new TableView();
        }

        public GridViewBase View { get => (GridViewBase)GetValue(ViewProperty); set => SetValue(ViewProperty, value); }
        public GridColumnCollection Columns { get; }
        public GridSummaryItemCollection TotalSummary { get; } = new GridSummaryItemCollection();

        public event CustomColumnSortEventHandler CustomColumnGroup;
        public event RoutedEventHandler EndGrouping;

        public object GetFocusedRow() => GetRow(View?.FocusedRowHandle ?? InvalidRowHandle);
        public int GetMasterRowHandle() => InvalidRowHandle;
        public GridControl GetMasterGrid() => null;
        public bool IsGroupRowExpanded(int rowHandle) => false;
        public void ExpandGroupRow(int rowHandle) { }
        public void CollapseGroupRow(int rowHandle) { }
        public void ExpandMasterRow(int rowHandle) { }
        public void CollapseMasterRow(int rowHandle) { }

        /// <summary>Layout: one line per column (FieldName, Visible, VisibleIndex, GroupIndex), applied back by FieldName.</summary>
        public void SaveLayoutToStream(Stream stream)
        {
            var writer = new StreamWriter(stream);
            foreach (var c in Columns)
                writer.WriteLine(string.Join("\t", c.FieldName, c.Visible, c.VisibleIndex, c.GroupIndex));
            writer.Flush();
        }

        public void RestoreLayoutFromStream(Stream stream)
        {
            var reader = new StreamReader(stream);
            for (var line = reader.ReadLine(); line != null; line = reader.ReadLine())
            {
                var parts = line.Split('\t');
                var column = Columns.FirstOrDefault(c => c.FieldName == parts[0]);
                if (column == null) continue;
                column.Visible = bool.Parse(parts[1]);
                column.VisibleIndex = int.Parse(parts[2]);
                column.GroupIndex = int.Parse(parts[3]);
            }
        }
    }

    public abstract class DataViewBase : Control
    {
        public static readonly DependencyProperty FocusedRowHandleProperty = DependencyProperty.Register(nameof(FocusedRowHandle), typeof(int), typeof(DataViewBase),
            new FrameworkPropertyMetadata(DataControlBase.InvalidRowHandle, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((DataViewBase)d).FocusedRowHandleChanged?.Invoke(d, new FocusedRowHandleChangedEventArgs((int)e.NewValue))));
        public static readonly DependencyProperty AllowEditingProperty = DependencyProperty.Register(nameof(AllowEditing), typeof(bool), typeof(DataViewBase), new PropertyMetadata(true));

        public DataControlBase DataControl { get; internal set; }
        public int FocusedRowHandle { get => (int)GetValue(FocusedRowHandleProperty); set => SetValue(FocusedRowHandleProperty, value); }
        public bool AllowEditing { get => (bool)GetValue(AllowEditingProperty); set => SetValue(AllowEditingProperty, value); }
        public FrameworkElement ScrollContentPresenter => GetTemplateChild("PART_ScrollContentPresenter") as FrameworkElement;

        public event FocusedViewChangedEventHandler FocusedViewChanged;
        public event FocusedRowHandleChangedEventHandler FocusedRowHandleChanged;
        public event EditorEventHandler ShownEditor;

        public void MoveFocusedRow(int visibleIndex) => FocusedRowHandle = visibleIndex;
        public void MoveLastRow() => FocusedRowHandle = (DataControl?.VisibleRowCount ?? 0) - 1;
        public void ShowEditor() { }
        public void PostEditor() { }
        public bool CommitEditing(bool forceCommit, bool forceCommitNewItem) => true;
    }

    public abstract class GridViewBase : DataViewBase
    {
        public static readonly DependencyProperty ShowGroupPanelProperty = DependencyProperty.Register(nameof(ShowGroupPanel), typeof(bool), typeof(GridViewBase), new PropertyMetadata(true));

        public GridControl Grid => (GridControl)DataControl;
        public bool ShowGroupPanel { get => (bool)GetValue(ShowGroupPanelProperty); set => SetValue(ShowGroupPanelProperty, value); }

        public event CellValueChangedEventHandler CellValueChanging;
        public event CellValueChangedEventHandler CellValueChanged;
    }

    public class TableView : GridViewBase
    {
        public static readonly DependencyProperty AutoWidthProperty = DependencyProperty.Register(nameof(AutoWidth), typeof(bool), typeof(TableView));
        public static readonly DependencyProperty NewItemRowPositionProperty = DependencyProperty.Register(nameof(NewItemRowPosition), typeof(NewItemRowPosition), typeof(TableView));

        public bool AutoWidth { get => (bool)GetValue(AutoWidthProperty); set => SetValue(AutoWidthProperty, value); }
        /// <summary>Where the row for typing a new item is shown; its row handle is NewItemRowHandle.</summary>
        public NewItemRowPosition NewItemRowPosition { get => (NewItemRowPosition)GetValue(NewItemRowPositionProperty); set => SetValue(NewItemRowPositionProperty, value); }

        /// <summary>The stand-in draws no cells, so there is no cell element and no cell under a point.</summary>
        public FrameworkElement GetCellElementByRowHandleAndColumn(int rowHandle, GridColumn column) => null;
        public TableViewHitInfo CalcHitInfo(Point point) => new TableViewHitInfo(false, null, DataControlBase.InvalidRowHandle);
    }

    public enum NewItemRowPosition { None, Top, Bottom }

    public class TableViewHitInfo
    {
        public TableViewHitInfo(bool inRowCell, GridColumn column, int rowHandle) { InRowCell = inRowCell; Column = column; RowHandle = rowHandle; }
        public bool InRowCell { get; }
        public GridColumn Column { get; }
        public int RowHandle { get; }
    }

    public abstract class BaseColumn : FrameworkContentElement
    {
        public static readonly DependencyProperty FieldNameProperty = DependencyProperty.Register(nameof(FieldName), typeof(string), typeof(BaseColumn));
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(nameof(Header), typeof(object), typeof(BaseColumn));
        public static readonly DependencyProperty ReadOnlyProperty = DependencyProperty.Register(nameof(ReadOnly), typeof(bool), typeof(BaseColumn));
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(nameof(Visible), typeof(bool), typeof(BaseColumn), new PropertyMetadata(true));
        public static readonly DependencyProperty VisibleIndexProperty = DependencyProperty.Register(nameof(VisibleIndex), typeof(int), typeof(BaseColumn), new PropertyMetadata(-1));
        public static readonly DependencyProperty ActualHeaderWidthProperty = DependencyProperty.Register(nameof(ActualHeaderWidth), typeof(double), typeof(BaseColumn));
        public static readonly DependencyProperty CellTemplateProperty = DependencyProperty.Register(nameof(CellTemplate), typeof(DataTemplate), typeof(BaseColumn));

        internal DataControlBase Owner { get; set; }
        public DataViewBase View => (Owner as GridControl)?.View;
        public string FieldName { get => (string)GetValue(FieldNameProperty); set => SetValue(FieldNameProperty, value); }
        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public bool ReadOnly { get => (bool)GetValue(ReadOnlyProperty); set => SetValue(ReadOnlyProperty, value); }
        public bool Visible { get => (bool)GetValue(VisibleProperty); set => SetValue(VisibleProperty, value); }
        public int VisibleIndex { get => (int)GetValue(VisibleIndexProperty); set => SetValue(VisibleIndexProperty, value); }
        public double ActualHeaderWidth => (double)GetValue(ActualHeaderWidthProperty);
        /// <summary>The cell's value when no FieldName names it.</summary>
        public System.Windows.Data.BindingBase Binding { get; set; }
        /// <summary>The cell's content; its DataContext is the row.</summary>
        public DataTemplate CellTemplate { get => (DataTemplate)GetValue(CellTemplateProperty); set => SetValue(CellTemplateProperty, value); }
    }

    public class GridColumn : BaseColumn
    {
        public static readonly DependencyProperty GroupIndexProperty = DependencyProperty.Register(nameof(GroupIndex), typeof(int), typeof(GridColumn), new PropertyMetadata(-1));

        public int GroupIndex { get => (int)GetValue(GroupIndexProperty); set => SetValue(GroupIndexProperty, value); }

        public event GridCellValidationEventHandler Validate;
    }

    public class GridColumnCollection : ObservableCollection<GridColumn>
    {
        private readonly DataControlBase _owner;
        public GridColumnCollection(DataControlBase owner) => _owner = owner;

        protected override void InsertItem(int index, GridColumn item) { item.Owner = _owner; base.InsertItem(index, item); }
        protected override void SetItem(int index, GridColumn item) { item.Owner = _owner; base.SetItem(index, item); }
    }

    public class GridSummaryItem : DependencyObject
    {
        public static readonly DependencyProperty FieldNameProperty = DependencyProperty.Register(nameof(FieldName), typeof(string), typeof(GridSummaryItem));
        public static readonly DependencyProperty DisplayFormatProperty = DependencyProperty.Register(nameof(DisplayFormat), typeof(string), typeof(GridSummaryItem));

        public string FieldName { get => (string)GetValue(FieldNameProperty); set => SetValue(FieldNameProperty, value); }
        public string DisplayFormat { get => (string)GetValue(DisplayFormatProperty); set => SetValue(DisplayFormatProperty, value); }
    }

    public class GridSummaryItemCollection : ObservableCollection<GridSummaryItem> { }

    public delegate void ItemsSourceChangedEventHandler(object sender, ItemsSourceChangedEventArgs e);
    public class ItemsSourceChangedEventArgs : EventArgs
    {
        public ItemsSourceChangedEventArgs(object oldItemsSource, object newItemsSource) { OldItemsSource = oldItemsSource; NewItemsSource = newItemsSource; }
        public object OldItemsSource { get; }
        public object NewItemsSource { get; }
    }

    public delegate void CurrentItemChangedEventHandler(object sender, CurrentItemChangedEventArgs e);
    public class CurrentItemChangedEventArgs : RoutedEventArgs
    {
        public CurrentItemChangedEventArgs(object oldItem, object newItem) { OldItem = oldItem; NewItem = newItem; }
        public object OldItem { get; }
        public object NewItem { get; }
    }

    public delegate void CustomColumnSortEventHandler(object sender, CustomColumnSortEventArgs e);
    public class CustomColumnSortEventArgs : EventArgs
    {
        public GridColumn Column { get; set; }
        public object Value1 { get; set; }
        public object Value2 { get; set; }
        public int Result { get; set; }
        public bool Handled { get; set; }
    }

    public delegate void FocusedViewChangedEventHandler(object sender, FocusedViewChangedEventArgs e);
    public class FocusedViewChangedEventArgs : RoutedEventArgs
    {
        public FocusedViewChangedEventArgs(DataViewBase oldView, DataViewBase newView) { OldView = oldView; NewView = newView; }
        public DataViewBase OldView { get; }
        public DataViewBase NewView { get; }
    }

    public delegate void FocusedRowHandleChangedEventHandler(object sender, FocusedRowHandleChangedEventArgs e);
    public class FocusedRowHandleChangedEventArgs : RoutedEventArgs
    {
        public FocusedRowHandleChangedEventArgs(int rowHandle) => RowHandle = rowHandle;
        public int RowHandle { get; }
    }

    public delegate void EditorEventHandler(object sender, EditorEventArgs e);
    public class EditorEventArgs : RoutedEventArgs
    {
        public EditorEventArgs(int rowHandle, GridColumn column, BaseEdit editor) { RowHandle = rowHandle; Column = column; Editor = editor; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public BaseEdit Editor { get; }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);
    public class CellValueChangedEventArgs : RoutedEventArgs
    {
        public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value, object oldValue) { RowHandle = rowHandle; Column = column; Value = value; OldValue = oldValue; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object Value { get; }
        public object OldValue { get; }
    }

    public delegate void GridCellValidationEventHandler(object sender, GridCellValidationEventArgs e);
    public class GridCellValidationEventArgs : ValidationEventArgs
    {
        public GridCellValidationEventArgs(int rowHandle, GridColumn column, object value) : base(value) { RowHandle = rowHandle; Column = column; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
    }
}

namespace DevExpress.Xpf.Grid.Native
{
    /// <summary>The grid's row presenter; its scroll information scrolls rows by visible index.</summary>
    public class DataPresenter : FrameworkElement
    {
        public ScrollInfo ScrollInfoCore { get; } = new ScrollInfo();
    }

    public class ScrollInfo
    {
        public double VerticalOffset { get; private set; }
        public void SetVerticalOffsetForce(double offset) => VerticalOffset = offset;
    }
}
