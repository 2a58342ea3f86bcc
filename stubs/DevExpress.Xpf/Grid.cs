// Stand-in for DevExpress.Xpf.Grid (DevExpress WPF Data Grid): GridControl, its views (TableView), columns, summaries and event args.
// The grid shows its View; the view's template (Themes/Generic.xaml) holds a WPF DataGrid with one column per GridColumn and the rows
// of ItemsSource that FilterCriteria lets through. SelectedItem, SelectedItems, CurrentItem and the view's FocusedRowHandle follow the
// DataGrid and back. A row handle is the row's index among the rows shown (no grouping, no master-detail).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Editors;

namespace DevExpress.Xpf.Grid
{
    public abstract class DataControlBase : Control
    {
        public const int NewItemRowHandle = int.MinValue + 1;
        public const int InvalidRowHandle = int.MinValue;

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(object), typeof(DataControlBase),
            new PropertyMetadata(null, (d, e) => ((DataControlBase)d).OnItemsSourceChanged(e.OldValue, e.NewValue)));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(DataControlBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register(nameof(SelectedItems), typeof(IList), typeof(DataControlBase),
            new PropertyMetadata(null, (d, e) => ((DataControlBase)d).OnSelectedItemsChanged(e.OldValue as INotifyCollectionChanged, e.NewValue as INotifyCollectionChanged)));
        public static readonly DependencyProperty CurrentItemProperty = DependencyProperty.Register(nameof(CurrentItem), typeof(object), typeof(DataControlBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((DataControlBase)d).CurrentItemChanged?.Invoke(d, new CurrentItemChangedEventArgs(e.OldValue, e.NewValue))));
        /// <summary>
        /// Setting FilterString filters nothing and leaves FilterCriteria unchanged. In DevExpress,
        /// FilterString and FilterCriteria are two forms of one filter, and setting either updates
        /// the other.
        /// </summary>
        public static readonly DependencyProperty FilterStringProperty = DependencyProperty.Register(nameof(FilterString), typeof(string), typeof(DataControlBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DataControlBase)d).RaiseFilterChanged()));
        public static readonly DependencyProperty FilterCriteriaProperty = DependencyProperty.Register(nameof(FilterCriteria), typeof(CriteriaOperator), typeof(DataControlBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DataControlBase)d).RaiseFilterChanged()));

        private bool _syncingSelection;

        protected DataControlBase() => SelectedItems = new ObservableCollection<object>();

        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public IList SelectedItems { get => (IList)GetValue(SelectedItemsProperty); set => SetValue(SelectedItemsProperty, value); }
        public object CurrentItem { get => GetValue(CurrentItemProperty); set => SetValue(CurrentItemProperty, value); }
        /// <summary>Kept and reported (FilterChanged); the rows are filtered by FilterCriteria only.</summary>
        public string FilterString { get => (string)GetValue(FilterStringProperty); set => SetValue(FilterStringProperty, value); }
        /// <summary>The condition a row must meet to be shown.</summary>
        public CriteriaOperator FilterCriteria { get => (CriteriaOperator)GetValue(FilterCriteriaProperty); set => SetValue(FilterCriteriaProperty, value); }

        /// <summary>The DataGrid showing the rows (in the view's template), once the view has its template.</summary>
        internal DataGrid Table { get; private set; }

        public event ItemsSourceChangedEventHandler ItemsSourceChanged;
        public event CurrentItemChangedEventHandler CurrentItemChanged;
        public event RoutedEventHandler FilterChanged;

        private void RaiseFilterChanged()
        {
            ShowFilter();
            FilterChanged?.Invoke(this, new RoutedEventArgs());
        }

        private IList ListRows => ItemsSource as IList ?? (ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
        private IList Rows => Table?.Items ?? ListRows;

        public int VisibleRowCount => Rows.Count;
        public bool IsValidRowHandle(int rowHandle) => rowHandle >= 0 && rowHandle < Rows.Count;
        public object GetRow(int rowHandle) => IsValidRowHandle(rowHandle) ? Rows[rowHandle] : null;

        /// <summary>The handle of the source list's item, or InvalidRowHandle when the grid doesn't show it.</summary>
        public int GetRowHandleByListIndex(int listIndex)
        {
            var list = ListRows;
            var rowHandle = listIndex >= 0 && listIndex < list.Count ? Rows.IndexOf(list[listIndex]) : -1;
            return rowHandle < 0 ? InvalidRowHandle : rowHandle;
        }

        public int GetListIndexByRowHandle(int rowHandle) => ListRows.IndexOf(GetRow(rowHandle));
        public int GetRowVisibleIndexByHandle(int rowHandle) => rowHandle;

        public int[] GetSelectedRowHandles()
        {
            var rows = Rows;
            var selected = (SelectedItems?.Count ?? 0) > 0 ? SelectedItems.Cast<object>() : SelectedItem == null ? Enumerable.Empty<object>() : new[] { SelectedItem };
            return selected.Select(rows.IndexOf).Where(i => i >= 0).OrderBy(i => i).ToArray();
        }

        /// <summary>
        /// Does nothing here; DevExpress redraws the row from its source item.
        /// </summary>
        public void RefreshRow(int rowHandle) { }

        /// <summary>Shows the rows in <paramref name="table"/>; its selected and current item follow this control's and back.</summary>
        internal virtual void Show(DataGrid table)
        {
            Table = table;
            table.ItemsSource = ItemsSource as IEnumerable;
            ShowFilter();
            table.SelectionChanged += OnTableSelectionChanged;
            table.SetBinding(Selector.SelectedItemProperty, new Binding(nameof(SelectedItem)) { Source = this, Mode = BindingMode.TwoWay });
            table.SetBinding(DataGrid.CurrentItemProperty, new Binding(nameof(CurrentItem)) { Source = this, Mode = BindingMode.TwoWay });
            if (SelectedItems?.Count > 0) SelectInTable();
        }

        private protected virtual void OnItemsSourceChanged(object oldValue, object newValue)
        {
            if (Table != null) Table.ItemsSource = newValue as IEnumerable;
            ShowFilter();
            ItemsSourceChanged?.Invoke(this, new ItemsSourceChangedEventArgs(oldValue, newValue));
        }

        private void ShowFilter()
        {
            if (Table?.ItemsSource != null && Table.Items.CanFilter) Table.Items.Filter = FilterCriteria == null ? null : new Predicate<object>(FilterCriteria.Fit);
        }

        private void OnSelectedItemsChanged(INotifyCollectionChanged oldItems, INotifyCollectionChanged newItems)
        {
            if (oldItems != null) oldItems.CollectionChanged -= OnSelectedItemsListChanged;
            if (newItems != null) newItems.CollectionChanged += OnSelectedItemsListChanged;
            if (SelectedItems?.Count > 0) SelectInTable();
        }

        private void OnSelectedItemsListChanged(object sender, NotifyCollectionChangedEventArgs e) => SelectInTable();

        /// <summary>Selects in the table the rows SelectedItems holds.</summary>
        private void SelectInTable()
        {
            if (Table == null || _syncingSelection) return;
            _syncingSelection = true;
            try
            {
                Table.SelectedItems.Clear();
                foreach (var item in SelectedItems?.Cast<object>().Where(Table.Items.Contains).ToList() ?? new List<object>())
                    Table.SelectedItems.Add(item);
            }
            finally { _syncingSelection = false; }
        }

        /// <summary>SelectedItems follows the table's selection; so does the view's focused row.</summary>
        private void OnTableSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.OriginalSource != Table) return;
            if (SelectedItems != null && !_syncingSelection)
            {
                _syncingSelection = true;
                try
                {
                    foreach (var item in e.RemovedItems) SelectedItems.Remove(item);
                    foreach (var item in e.AddedItems) if (!SelectedItems.Contains(item)) SelectedItems.Add(item);
                }
                finally { _syncingSelection = false; }
            }
            OnRowSelected(Table.SelectedIndex);
        }

        private protected virtual void OnRowSelected(int rowHandle) { }

        /// <summary>Selects the row (unless it is among the selected ones) and scrolls it into view.</summary>
        internal void FocusRow(int rowHandle)
        {
            if (Table == null || !IsValidRowHandle(rowHandle)) return;
            var row = Table.Items[rowHandle];
            if (!Table.SelectedItems.Contains(row)) Table.SelectedItem = row;
            Table.ScrollIntoView(row);
        }

        internal static T Ancestor<T>(DependencyObject d) where T : DependencyObject
        {
            while (d != null && !(d is T)) d = d is Visual ? VisualTreeHelper.GetParent(d) : LogicalTreeHelper.GetParent(d);
            return d as T;
        }
    }

    /// <summary>Shows its View, which shows the rows; the view and the columns are its logical children.</summary>
    public class GridControl : DataControlBase
    {
        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register(nameof(View), typeof(GridViewBase), typeof(GridControl),
            new PropertyMetadata(null, (d, e) =>
            {
                var grid = (GridControl)d;
                if (e.OldValue is DataViewBase old) { old.DataControl = null; grid.RemoveLogicalChild(old); }
                if (e.NewValue is DataViewBase view) { view.DataControl = grid; grid.AddLogicalChild(view); }
            }));

        private bool _showingColumns;
        private Type _rowType;

        static GridControl() => DefaultStyleKeyProperty.OverrideMetadata(typeof(GridControl), new FrameworkPropertyMetadata(typeof(GridControl)));

        public GridControl()
        {
            Columns = new GridColumnCollection(this);
            Columns.CollectionChanged += OnColumnsChanged;
            View = new TableView();
        }

        public GridViewBase View { get => (GridViewBase)GetValue(ViewProperty); set => SetValue(ViewProperty, value); }
        public GridColumnCollection Columns { get; }
        /// <summary>
        /// The summary items are kept but never computed or shown here, whereas DevExpress computes
        /// and displays each total.
        /// </summary>
        public GridSummaryItemCollection TotalSummary { get; } = new GridSummaryItemCollection();

        /// <summary>
        /// Rows are never grouped here, so neither event is ever raised; DevExpress raises them
        /// while it groups rows.
        /// </summary>
        public event CustomColumnSortEventHandler CustomColumnGroup;
        public event RoutedEventHandler EndGrouping;

        protected override IEnumerator LogicalChildren => Columns.Cast<object>().Concat(new object[] { View }.Where(v => v != null)).GetEnumerator();

        public object GetFocusedRow() => GetRow(View?.FocusedRowHandle ?? InvalidRowHandle);
        /// <summary>
        /// With no grouping and no master-detail, these answer as a flat grid would: no master row
        /// or grid, and no group row expanded. The expand and collapse calls do nothing. In
        /// DevExpress they report and change master-detail and group rows.
        /// </summary>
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
            ShowColumns();
        }

        /// <summary>The column the DataGrid column shows.</summary>
        internal GridColumn ColumnOf(DataGridColumn shown) => Columns.FirstOrDefault(c => c.Shown == shown);

        /// <summary>The type of the rows: T of the source's IEnumerable&lt;T&gt;, else the first row's type.</summary>
        private Type RowType =>
            ItemsSource?.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))?.GetGenericArguments()[0]
            ?? (ItemsSource as IEnumerable)?.Cast<object>().FirstOrDefault()?.GetType();

        internal override void Show(DataGrid table)
        {
            base.Show(table);
            // Editor is set only when the DataGrid's editing element is a BaseEdit. A text column
            // edits in a WPF TextBox, so Editor is null there, whereas DevExpress passes the
            // editor it has shown.
            table.PreparingCellForEdit += (s, e) => View?.RaiseShownEditor(new EditorEventArgs(table.Items.IndexOf(e.Row.Item), ColumnOf(e.Column), e.EditingElement as BaseEdit));
            table.AddHandler(Binding.SourceUpdatedEvent, new EventHandler<DataTransferEventArgs>(OnCellValueChanged));
            table.ColumnDisplayIndexChanged += (s, e) =>
            {
                if (!_showingColumns && ColumnOf(e.Column) is GridColumn column) column.VisibleIndex = e.Column.DisplayIndex;
            };
            ShowColumns();
        }

        /// <summary>Gives the DataGrid one column per GridColumn, placed by VisibleIndex where it is set; read-only where the view
        /// does not allow editing.</summary>
        internal void ShowColumns()
        {
            if (Table == null) return;
            _showingColumns = true;
            try
            {
                Table.IsReadOnly = View?.AllowEditing == false;
                Table.Columns.Clear();
                _rowType = RowType;
                foreach (var column in Columns)
                    Table.Columns.Add(column.Show(_rowType, Table.IsReadOnly));
                foreach (var column in Columns.Where(c => c.VisibleIndex >= 0 && c.VisibleIndex < Columns.Count).OrderBy(c => c.VisibleIndex).ToList())
                    column.Shown.DisplayIndex = column.VisibleIndex;
            }
            finally { _showingColumns = false; }
        }

        /// <summary>Rows of another type may make other columns (check boxes, read-only ones).</summary>
        private protected override void OnItemsSourceChanged(object oldValue, object newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            if (RowType != _rowType) ShowColumns();
        }

        private protected override void OnRowSelected(int rowHandle)
        {
            if (View != null) View.FocusedRowHandle = rowHandle < 0 ? InvalidRowHandle : rowHandle;
        }

        private void OnColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var column in e.OldItems?.Cast<GridColumn>() ?? Enumerable.Empty<GridColumn>()) RemoveLogicalChild(column);
            foreach (var column in e.NewItems?.Cast<GridColumn>() ?? Enumerable.Empty<GridColumn>()) AddLogicalChild(column);
            ShowColumns();
        }

        /// <summary>A cell's binding wrote its value to the row: the view's CellValueChanged.</summary>
        private void OnCellValueChanged(object sender, DataTransferEventArgs e)
        {
            var cell = Ancestor<DataGridCell>(e.TargetObject);
            if (cell == null || !(ColumnOf(cell.Column) is GridColumn column)) return;
            // OldValue is always null here, while DevExpress passes the cell's value from before
            // the edit.
            View?.RaiseCellValueChanged(new CellValueChangedEventArgs(Table.Items.IndexOf(cell.DataContext), column, e.TargetObject.GetValue(e.Property), null));
        }
    }

    /// <summary>A view of the grid's rows; its template holds the DataGrid (PART_DataGrid) that shows them.</summary>
    public abstract class DataViewBase : Control
    {
        public static readonly DependencyProperty FocusedRowHandleProperty = DependencyProperty.Register(nameof(FocusedRowHandle), typeof(int), typeof(DataViewBase),
            new FrameworkPropertyMetadata(DataControlBase.InvalidRowHandle, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((DataViewBase)d).OnFocusedRowHandleChanged((int)e.NewValue)));
        public static readonly DependencyProperty AllowEditingProperty = DependencyProperty.Register(nameof(AllowEditing), typeof(bool), typeof(DataViewBase),
            new PropertyMetadata(true, (d, e) => (((DataViewBase)d).DataControl as GridControl)?.ShowColumns()));

        public DataControlBase DataControl { get; internal set; }
        public int FocusedRowHandle { get => (int)GetValue(FocusedRowHandleProperty); set => SetValue(FocusedRowHandleProperty, value); }
        public bool AllowEditing { get => (bool)GetValue(AllowEditingProperty); set => SetValue(AllowEditingProperty, value); }
        public FrameworkElement ScrollContentPresenter => GetTemplateChild("PART_ScrollContentPresenter") as FrameworkElement;

        /// <summary>
        /// FocusedViewChanged is never raised here; in DevExpress it follows focus as it moves
        /// between a master view and its detail views.
        /// </summary>
        public event FocusedViewChangedEventHandler FocusedViewChanged;
        public event FocusedRowHandleChangedEventHandler FocusedRowHandleChanged;
        public event EditorEventHandler ShownEditor;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_DataGrid") is DataGrid table) DataControl?.Show(table);
        }

        private void OnFocusedRowHandleChanged(int rowHandle)
        {
            DataControl?.FocusRow(rowHandle);
            FocusedRowHandleChanged?.Invoke(this, new FocusedRowHandleChangedEventArgs(rowHandle));
        }

        internal void RaiseShownEditor(EditorEventArgs e) => ShownEditor?.Invoke(this, e);

        public void MoveFocusedRow(int visibleIndex) => FocusedRowHandle = visibleIndex;
        public void MoveLastRow() => FocusedRowHandle = (DataControl?.VisibleRowCount ?? 0) - 1;
        public void ShowEditor() => DataControl?.Table?.BeginEdit();
        public void PostEditor() => DataControl?.Table?.CommitEdit(DataGridEditingUnit.Cell, true);
        public bool CommitEditing(bool forceCommit, bool forceCommitNewItem) => DataControl?.Table?.CommitEdit(DataGridEditingUnit.Row, true) ?? true;
    }

    public abstract class GridViewBase : DataViewBase
    {
        /// <summary>
        /// Kept, but no group panel is ever shown here, unlike DevExpress, which shows one while
        /// this is true.
        /// </summary>
        public static readonly DependencyProperty ShowGroupPanelProperty = DependencyProperty.Register(nameof(ShowGroupPanel), typeof(bool), typeof(GridViewBase), new PropertyMetadata(true));

        public GridControl Grid => (GridControl)DataControl;
        public bool ShowGroupPanel { get => (bool)GetValue(ShowGroupPanelProperty); set => SetValue(ShowGroupPanelProperty, value); }

        /// <summary>
        /// CellValueChanging is never raised here; DevExpress raises it as a cell's editor value
        /// changes, before the value is posted to the row.
        /// </summary>
        public event CellValueChangedEventHandler CellValueChanging;
        public event CellValueChangedEventHandler CellValueChanged;

        internal void RaiseCellValueChanged(CellValueChangedEventArgs e) => CellValueChanged?.Invoke(this, e);
    }

    /// <summary>The rows in a table (a DataGrid); AutoWidth fits the columns to its width.</summary>
    public class TableView : GridViewBase
    {
        public static readonly DependencyProperty AutoWidthProperty = DependencyProperty.Register(nameof(AutoWidth), typeof(bool), typeof(TableView));
        public static readonly DependencyProperty NewItemRowPositionProperty = DependencyProperty.Register(nameof(NewItemRowPosition), typeof(NewItemRowPosition), typeof(TableView));

        static TableView() => DefaultStyleKeyProperty.OverrideMetadata(typeof(TableView), new FrameworkPropertyMetadata(typeof(TableView)));

        public bool AutoWidth { get => (bool)GetValue(AutoWidthProperty); set => SetValue(AutoWidthProperty, value); }
        /// <summary>Where the row for typing a new item is shown; its row handle is NewItemRowHandle.</summary>
        public NewItemRowPosition NewItemRowPosition { get => (NewItemRowPosition)GetValue(NewItemRowPositionProperty); set => SetValue(NewItemRowPositionProperty, value); }

        /// <summary>A click on the new-item row (PART_NewItemRow) opens its editor: ShownEditor with NewItemRowHandle.</summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_NewItemRow") is Button newItemRow)
                newItemRow.Click += (s, e) => RaiseShownEditor(new EditorEventArgs(DataControlBase.NewItemRowHandle, null, null));
        }

        /// <summary>The DataGrid cell showing the column in the row, while the row is on screen.</summary>
        public FrameworkElement GetCellElementByRowHandleAndColumn(int rowHandle, GridColumn column)
        {
            var table = DataControl?.Table;
            var row = table != null && DataControl.IsValidRowHandle(rowHandle) ? table.ItemContainerGenerator.ContainerFromIndex(rowHandle) as DataGridRow : null;
            return row == null ? null : column?.Shown?.GetCellContent(row)?.Parent as DataGridCell;
        }

        /// <summary>The cell under the point (relative to this view), if any.</summary>
        public TableViewHitInfo CalcHitInfo(Point point)
        {
            // Only row cells are recognised. Over a column header or anything else, the result has
            // InRowCell false and no column, whereas DevExpress hit info also names the column of
            // a header under the point.
            var cell = DataControlBase.Ancestor<DataGridCell>(InputHitTest(point) as DependencyObject);
            var row = cell == null ? null : DataGridRow.GetRowContainingElement(cell);
            return row == null || DataControl?.Table == null
                ? new TableViewHitInfo(false, null, DataControlBase.InvalidRowHandle)
                : new TableViewHitInfo(true, Grid?.ColumnOf(cell.Column), DataControl.Table.ItemContainerGenerator.IndexFromContainer(row));
        }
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
        /// <summary>
        /// Here the template's DataContext is the row item itself. In DevExpress it is the cell's
        /// data object, which exposes Value and RowData.Row.
        /// </summary>
        public static readonly DependencyProperty CellTemplateProperty = DependencyProperty.Register(nameof(CellTemplate), typeof(DataTemplate), typeof(BaseColumn));

        private static readonly IValueConverter VisibleConverter = new BooleanToVisibilityConverter();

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

        /// <summary>The DataGrid column showing this column (made by Show).</summary>
        internal DataGridColumn Shown { get; private set; }

        /// <summary>Makes the DataGrid column: the CellTemplate (its controls edit the row), else a check box for a bool field, else
        /// the value's text (FieldName's path, or Binding), edited in a text box; read-only where the column or the view says so,
        /// or FieldName names no property with a public setter on the rows. Sorted by FieldName when it names a comparable value.
        /// Header and Visible stay bound; ActualHeaderWidth follows the DataGrid column's width.</summary>
        internal DataGridColumn Show(Type rowType, bool readOnly)
        {
            var field = Field(rowType);
            readOnly |= ReadOnly || field?.GetSetMethod() == null;
            var binding = Binding ?? (FieldName == null ? null
                : new System.Windows.Data.Binding(FieldName) { Mode = readOnly ? BindingMode.OneWay : BindingMode.TwoWay, NotifyOnSourceUpdated = true });
            var type = field == null ? null : Nullable.GetUnderlyingType(field.PropertyType) ?? field.PropertyType;
            Shown = CellTemplate != null ? new DataGridTemplateColumn { CellTemplate = CellTemplate }
                : type == typeof(bool) ? new DataGridTemplateColumn { CellTemplate = CheckTemplate(binding, readOnly) }
                : (DataGridColumn)new DataGridTextColumn { Binding = binding };
            Shown.IsReadOnly = readOnly || Shown is DataGridTemplateColumn;
            Shown.SortMemberPath = FieldName;
            Shown.CanUserSort = typeof(IComparable).IsAssignableFrom(type ?? typeof(object));
            BindingOperations.SetBinding(Shown, DataGridColumn.HeaderProperty, new System.Windows.Data.Binding(nameof(Header)) { Source = this });
            BindingOperations.SetBinding(Shown, DataGridColumn.VisibilityProperty, new System.Windows.Data.Binding(nameof(Visible)) { Source = this, Converter = VisibleConverter });
            BindingOperations.SetBinding(this, ActualHeaderWidthProperty, new System.Windows.Data.Binding(nameof(DataGridColumn.ActualWidth)) { Source = Shown });
            return Shown;
        }

        /// <summary>The property FieldName names on the rows, or null.</summary>
        private PropertyInfo Field(Type rowType)
        {
            PropertyInfo field = null;
            foreach (var name in (FieldName ?? string.Empty).Split('.'))
            {
                var types = rowType == null ? new Type[0] : rowType.IsInterface ? new[] { rowType }.Concat(rowType.GetInterfaces()) : new[] { rowType };
                field = types.SelectMany(t => t.GetProperties()).FirstOrDefault(p => p.Name == name);
                rowType = field?.PropertyType;
            }
            return field;
        }

        /// <summary>A check box that writes its value at once.</summary>
        private static DataTemplate CheckTemplate(BindingBase binding, bool readOnly)
        {
            var check = new FrameworkElementFactory(typeof(CheckBox));
            check.SetBinding(ToggleButton.IsCheckedProperty, binding);
            check.SetValue(UIElement.IsEnabledProperty, !readOnly);
            check.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            return new DataTemplate { VisualTree = check };
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == FieldNameProperty || e.Property == ReadOnlyProperty || e.Property == CellTemplateProperty) (Owner as GridControl)?.ShowColumns();
        }
    }

    public class GridColumn : BaseColumn
    {
        /// <summary>
        /// GroupIndex is stored and saved with the layout, but rows are never grouped by it. In
        /// DevExpress, a column with a GroupIndex of 0 or more groups the rows.
        /// </summary>
        public static readonly DependencyProperty GroupIndexProperty = DependencyProperty.Register(nameof(GroupIndex), typeof(int), typeof(GridColumn), new PropertyMetadata(-1));

        public int GroupIndex { get => (int)GetValue(GroupIndexProperty); set => SetValue(GroupIndexProperty, value); }

        /// <summary>
        /// Validate is never raised here; DevExpress raises it to check a cell's new value before
        /// posting it.
        /// </summary>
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
