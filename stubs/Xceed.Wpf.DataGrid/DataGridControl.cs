// Stand-in for the Xceed DataGridControl, its contexts and selection event arguments
// (Xceed.Wpf.DataGrid): selection, current item, group and detail expansion state, user settings.
// It shows a WPF DataGrid (Themes/Generic.xaml): its Columns (FieldName, Title, Width, Visible, VisiblePosition; none gives a column
// per property), the groups of its DataGridCollectionView with expanders, the selected and current item both ways, read-only with ReadOnly.
// Details aren't shown.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Xceed.Wpf.DataGrid.Settings;
using ViewBase = Xceed.Wpf.DataGrid.Views.ViewBase;

namespace Xceed.Wpf.DataGrid
{
    /// <summary>
    /// Imitates the Xceed grid over the PART_DataGrid template part by rebuilding that DataGrid's
    /// columns from Columns after the template is applied, after each change to Columns and after
    /// LoadUserSettings. Each rebuilt column follows its source column's later changes and writes
    /// back its actual width, and a column the user drags writes its new display index back as
    /// VisiblePosition. SelectedItem and SelectedIndex set each other under one flag that stops the
    /// echo. Each SelectedItem change raises SelectionChanged with a single SelectionInfo for the
    /// root context. Group expansion works through the Expander elements found in the visual tree,
    /// and the set of expanded detail items is emptied whenever the items source changes.
    /// </summary>
    public delegate void DataGridSelectionChangedEventHandler(object sender, DataGridSelectionChangedEventArgs e);

    public class DataGridSelectionChangedEventArgs : EventArgs
    {
        public DataGridSelectionChangedEventArgs(IList<SelectionInfo> selectionInfos) { SelectionInfos = selectionInfos; }
        public IList<SelectionInfo> SelectionInfos { get; }
    }

    public class SelectionInfo
    {
        public SelectionInfo(DataGridContext dataGridContext, IList<object> removedItems, IList<object> addedItems)
        {
            DataGridContext = dataGridContext;
            RemovedItems = removedItems;
            AddedItems = addedItems;
        }

        public DataGridContext DataGridContext { get; }
        public IList<object> RemovedItems { get; }
        public IList<object> AddedItems { get; }
    }

    public class DataGridCurrentChangedEventArgs : EventArgs
    {
        public DataGridCurrentChangedEventArgs(object oldCurrentItem, object newCurrentItem)
        {
            OldCurrentItem = oldCurrentItem;
            NewCurrentItem = newCurrentItem;
        }

        public object OldCurrentItem { get; }
        public object NewCurrentItem { get; }
    }

    /// <summary>The items of the grid (ParentItem null) or the detail items of one parent item.</summary>
    public class DataGridContext : DependencyObject
    {
        internal DataGridContext(DataGridControl dataGridControl, object parentItem)
        {
            DataGridControl = dataGridControl;
            ParentItem = parentItem;
        }

        public DataGridControl DataGridControl { get; }
        public object ParentItem { get; }

        /// <summary>Whether the items of this context have detail items.</summary>
        public bool HasDetails => ParentItem == null && DataGridControl.HasDetails;
    }

    public class DataGridControl : ItemsControl
    {
        public static readonly DependencyProperty ViewProperty =
            DependencyProperty.Register(nameof(View), typeof(ViewBase), typeof(DataGridControl));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(DataGridControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DataGridControl)d).OnSelectedItemChanged(e.OldValue, e.NewValue)));
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register(nameof(SelectedIndex), typeof(int), typeof(DataGridControl),
            new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DataGridControl)d).OnSelectedIndexChanged((int)e.NewValue)));
        public static readonly DependencyProperty CurrentItemProperty = DependencyProperty.Register(nameof(CurrentItem), typeof(object), typeof(DataGridControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DataGridControl)d).OnCurrentItemChanged(e.OldValue, e.NewValue)));

        public static readonly DependencyProperty ReadOnlyProperty = DependencyProperty.Register(nameof(ReadOnly), typeof(bool), typeof(DataGridControl));

        private readonly HashSet<object> _expandedDetails = new HashSet<object>();
        private readonly Dictionary<ColumnBase, DataGridColumn> _shown = new Dictionary<ColumnBase, DataGridColumn>();
        private bool _syncingSelection;
        private bool _showingColumns;
        private System.Windows.Controls.DataGrid _table;

        static DataGridControl() => DefaultStyleKeyProperty.OverrideMetadata(typeof(DataGridControl), new FrameworkPropertyMetadata(typeof(DataGridControl)));

        public DataGridControl()
        {
            CurrentContext = new DataGridContext(this, null);
            Columns.CollectionChanged += (s, e) => ShowColumns();
        }

        public event DataGridSelectionChangedEventHandler SelectionChanged;
        public event EventHandler<DataGridCurrentChangedEventArgs> CurrentChanged;
        public event EventHandler ItemsSourceChangeCompleted;

        public ViewBase View { get => (ViewBase)GetValue(ViewProperty); set => SetValue(ViewProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        /// <summary>No cell is edited.</summary>
        public bool ReadOnly { get => (bool)GetValue(ReadOnlyProperty); set => SetValue(ReadOnlyProperty, value); }
        public object CurrentItem { get => GetValue(CurrentItemProperty); set => SetValue(CurrentItemProperty, value); }
        public ColumnCollection Columns { get; } = new ColumnCollection();
        public DataGridContext CurrentContext { get; private set; }

        /// <summary>Whether the items have details: the source view describes some.</summary>
        public bool HasDetails => (ItemsSource as DataGridCollectionViewBase)?.DetailDescriptions.Count > 0;

        public bool AreDetailsExpanded(object dataItem) => _expandedDetails.Contains(dataItem);
        public void ExpandDetails(object dataItem) => _expandedDetails.Add(dataItem);

        /// <summary>Opens the group's expander, when the group is on screen; false when it is not.</summary>
        public bool ExpandGroup(CollectionViewGroup group) => ShowGroup(group ?? throw new ArgumentNullException(nameof(group)), true);
        public bool CollapseGroup(CollectionViewGroup group) => ShowGroup(group ?? throw new ArgumentNullException(nameof(group)), false);

        private bool ShowGroup(CollectionViewGroup group, bool expanded)
        {
            var expanders = Descendants(this).OfType<Expander>().Where(x => x.DataContext == group).ToList();
            foreach (var expander in expanders) expander.IsExpanded = expanded;
            return expanders.Count > 0;
        }

        /// <summary>The visual descendants, leaving out the rows' insides.</summary>
        private static IEnumerable<DependencyObject> Descendants(DependencyObject d)
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(d); i++)
            {
                var child = VisualTreeHelper.GetChild(d, i);
                yield return child;
                if (child is DataGridRow) continue;
                foreach (var descendant in Descendants(child)) yield return descendant;
            }
        }

        /// <summary>The bottom-level group holding the item, or null when the items are not grouped or the item is not there.</summary>
        public CollectionViewGroup GetParentGroupFromItem(object item) => FindGroup(Items.Groups, item);

        private static CollectionViewGroup FindGroup(IEnumerable<object> groups, object item)
        {
            if (groups == null) return null;
            foreach (var group in groups.OfType<CollectionViewGroup>())
            {
                var found = group.IsBottomLevel ? (group.Items.Contains(item) ? group : null) : FindGroup(group.Items, item);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>Puts the widths, visibility and positions of the columns the settings name into the repository.</summary>
        public void SaveUserSettings(SettingsRepository settingsRepository, UserSettings settings)
        {
            if (settingsRepository == null) throw new ArgumentNullException(nameof(settingsRepository));
            settingsRepository.Columns.Clear();
            foreach (var column in Columns.Where(c => c.FieldName != null))
            {
                settingsRepository.Columns.Add(new ColumnSettings
                {
                    FieldName = column.FieldName,
                    Width = (settings & UserSettings.SaveColumnWidths) != 0 ? column.Width.Value : (double?)null,
                    WidthUnitType = column.Width.UnitType,
                    Visible = (settings & UserSettings.SaveColumnPositions) != 0 ? column.Visible : (bool?)null,
                    VisiblePosition = (settings & UserSettings.SaveColumnPositions) != 0 ? column.VisiblePosition : (int?)null,
                });
            }
        }

        /// <summary>Gives the columns of the repository the widths, visibility and positions the settings name; no repository leaves them.</summary>
        public void LoadUserSettings(SettingsRepository settingsRepository, UserSettings settings)
        {
            if (settingsRepository == null) return;
            foreach (var saved in settingsRepository.Columns)
            {
                var column = Columns[saved.FieldName];
                if (column == null) continue;
                if ((settings & UserSettings.SaveColumnWidths) != 0 && saved.Width.HasValue) column.Width = new ColumnWidth(saved.Width.Value, saved.WidthUnitType);
                if ((settings & UserSettings.SaveColumnPositions) != 0 && saved.Visible.HasValue) column.Visible = saved.Visible.Value;
                if ((settings & UserSettings.SaveColumnPositions) != 0 && saved.VisiblePosition.HasValue) column.VisiblePosition = saved.VisiblePosition.Value;
            }
            ShowColumns();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _table = GetTemplateChild("PART_DataGrid") as System.Windows.Controls.DataGrid;
            if (_table == null) return;
            _table.ColumnDisplayIndexChanged += (s, e) =>
            {
                var column = _shown.FirstOrDefault(p => p.Value == e.Column).Key;
                if (!_showingColumns && column != null) column.VisiblePosition = e.Column.DisplayIndex;
            };
            ShowColumns();
        }

        /// <summary>Gives the DataGrid one column per column, in VisiblePosition order; with no columns, one per property of the items.</summary>
        private void ShowColumns()
        {
            if (_table == null) return;
            _showingColumns = true;
            try
            {
                foreach (var column in _shown.Keys) column.PropertyChanged -= OnColumnChanged;
                _shown.Clear();
                _table.Columns.Clear();
                _table.AutoGenerateColumns = Columns.Count == 0;
                foreach (var column in Columns.OrderBy(c => c.VisiblePosition))
                {
                    var shown = new DataGridTextColumn { Binding = column.FieldName == null ? null : new Binding(column.FieldName), SortMemberPath = column.FieldName };
                    _shown[column] = shown;
                    ShowColumn(column);
                    column.PropertyChanged += OnColumnChanged;
                    DependencyPropertyDescriptor.FromProperty(DataGridColumn.ActualWidthProperty, typeof(DataGridColumn))
                        .AddValueChanged(shown, (s, e) => column.ActualWidth = shown.ActualWidth);
                    _table.Columns.Add(shown);
                }
            }
            finally { _showingColumns = false; }
        }

        private void OnColumnChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(ColumnBase.ActualWidth)) ShowColumn((ColumnBase)sender);
        }

        private void ShowColumn(ColumnBase column)
        {
            var shown = _shown[column];
            shown.Header = column.Title ?? column.FieldName;
            shown.Width = new DataGridLength(column.Width.Value, column.Width.UnitType == ColumnWidthUnitType.Star ? DataGridLengthUnitType.Star : DataGridLengthUnitType.Pixel);
            shown.Visibility = column.Visible ? Visibility.Visible : Visibility.Collapsed;
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            _expandedDetails.Clear();
            SelectedItem = null;
            ItemsSourceChangeCompleted?.Invoke(this, EventArgs.Empty);
        }

        private void OnSelectedItemChanged(object oldItem, object newItem)
        {
            if (!_syncingSelection)
            {
                _syncingSelection = true;
                SelectedIndex = newItem == null ? -1 : Items.IndexOf(newItem);
                _syncingSelection = false;
            }
            SelectionChanged?.Invoke(this, new DataGridSelectionChangedEventArgs(new[]
            {
                new SelectionInfo(CurrentContext, oldItem == null ? new object[0] : new[] { oldItem }, newItem == null ? new object[0] : new[] { newItem })
            }));
        }

        private void OnSelectedIndexChanged(int index)
        {
            if (_syncingSelection) return;
            _syncingSelection = true;
            SelectedItem = index >= 0 && index < Items.Count ? Items[index] : null;
            _syncingSelection = false;
        }

        private void OnCurrentItemChanged(object oldItem, object newItem) =>
            CurrentChanged?.Invoke(this, new DataGridCurrentChangedEventArgs(oldItem, newItem));
    }
}
