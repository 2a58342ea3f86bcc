using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using Soltenor.Presentation.Extensions;
using Xceed.Wpf.DataGrid;

namespace Soltenor.Presentation.UI.Xceed.Behaviors
{
  // Behavior that makes Star-width columns resize with their headers
  public class ResizableStarColumnBehavior : Behavior<DataGridControl>
  {
    private readonly List<StarColumnInfo> _starColumns = new List<StarColumnInfo>();
    private bool _isInitialized;
    private bool _isResizing;
    private bool _isMouseOverAnyHeader;

    // Attach when loaded
    protected override void OnAttached()
    {
      base.OnAttached();
      AssociatedObject.Loaded += OnDataGridLoaded;
    }

    // Detach and unsubscribe from all events
    protected override void OnDetaching()
    {
      AssociatedObject.Loaded -= OnDataGridLoaded;

      foreach (var starColumn in _starColumns)
      {
        starColumn.Column.PropertyChanged -= OnColumnPropertyChanged;
      }

      UnhookColumnHeaders();

      base.OnDetaching();
    }

    // Initialize star columns once the grid is fully loaded
    void OnDataGridLoaded(object sender, RoutedEventArgs e)
    {
      if (_isInitialized) return;
      // Deferred to Loaded priority so the columns and their widths exist before they are read.
      AssociatedObject.Dispatcher.BeginInvoke(
        System.Windows.Threading.DispatcherPriority.Loaded,
        new System.Action(InitializeStarColumns));
    }

    // Identify all Star-width columns by checking UnitType directly
    void InitializeStarColumns()
    {
      if (_isInitialized) return;

      var columns = AssociatedObject.Columns;
      if (columns == null) return;

      foreach (var col in columns)
      {
        if (!col.Width.UnitType.Equals(ColumnWidthUnitType.Star)) continue;
        _starColumns.Add(new StarColumnInfo
        {
          Column = col,
          StarValue = col.Width.Value,
          UserHasResized = false
        });
        col.PropertyChanged += OnColumnPropertyChanged;
      }

      _isInitialized = true;
      HookColumnHeaders();
    }

    // Wire up mouse events on column headers to drive resize
    // The ManagerRow may not exist yet at load time (virtualized),
    // so retry via Dispatcher until we find it.
    void HookColumnHeaders()
    {
      if (AssociatedObject.View == null) return;

      var managerRows = AssociatedObject.GetChildren(typeof(ColumnManagerRow));
      // The header row may not be created yet; retry at idle priority until it exists.
      if (managerRows.Count == 0)
      {
        AssociatedObject.Dispatcher.BeginInvoke(
          System.Windows.Threading.DispatcherPriority.ContextIdle,
          new System.Action(HookColumnHeaders));
        return;
      }

      int count = 0;
      foreach (DependencyObject row in managerRows)
      {
        if (row is UIElement ue)
        {
          ue.MouseEnter += OnColumnHeaderMouseEnter;
          ue.MouseLeave += OnColumnHeaderMouseLeave;
          count++;
        }
      }
    }

    // Unsubscribe from column header mouse events
    void UnhookColumnHeaders()
    {
      if (AssociatedObject == null || AssociatedObject.View == null)
        return;

      var managerRows = AssociatedObject.GetChildren(typeof(ColumnManagerRow));
      foreach (var managerRow in managerRows)
      {
        if (managerRow is UIElement element)
        {
          element.MouseEnter -= OnColumnHeaderMouseEnter;
          element.MouseLeave -= OnColumnHeaderMouseLeave;
        }
      }
    }

    // Expand star columns when mouse enters any header area, so headers have room to display the full column name
    void OnColumnHeaderMouseEnter(object sender, MouseEventArgs e)
    {
      // Mouse moves between headers raise enter and leave again, so the flag keeps one expansion
      // per hover.
      if (_isMouseOverAnyHeader) return;
      _isMouseOverAnyHeader = true;
      // Suppresses OnColumnPropertyChanged so these width changes are not treated as user resizes.
      _isResizing = true;
      try
      {
        var candidates = _starColumns
          .Where(sc => sc.Column.Visible && !sc.UserHasResized);

        foreach (var starCol in candidates)
        {
          double w = starCol.Column.ActualWidth;
          if (w > 0)
          {
            // Star widths are fixed to their current pixel widths so a header drag resizes just
            // one column.
            starCol.Column.Width = (ColumnWidth)w;
          }
        }
      }
      finally
      {
        _isResizing = false;
      }
    }

    // When leaving the header area, restore star columns to their auto-sized width
    void OnColumnHeaderMouseLeave(object sender, MouseEventArgs e)
    {
      // Columns the user resized keep their pixel width, and the rest return to their original
      // star values.
      if (!_isMouseOverAnyHeader) return;
      _isMouseOverAnyHeader = false;

      _isResizing = true;
      try
      {
        var userSized = _starColumns
          .Where(sc => sc.UserHasResized && sc.Column.Visible);
        
        foreach (var starCol in userSized)
        {
          double w = starCol.Column.ActualWidth;
          if (w > 0)
          {
            starCol.Column.Width = (ColumnWidth)w;
          }
        }

        var autoSized = _starColumns
          .Where(sc => !sc.UserHasResized && sc.Column.Visible);
        
        foreach (var starCol in autoSized)
        {
          starCol.Column.Width = new ColumnWidth(starCol.StarValue, ColumnWidthUnitType.Star);
        }
      }
      finally
      {
        _isResizing = false;
      }
    }

    // Track if user resized a columns manually
    void OnColumnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (_isResizing) return;

      var column = sender as ColumnBase;
      if (column == null) return;

      // Only width changes made during a hover count as user resizes, since a header drag is the
      // only way to make them then.
      if (e.PropertyName == "Width" && _isInitialized && _isMouseOverAnyHeader)
      {
        var starCol = _starColumns.FirstOrDefault(sc => sc.Column == column);
        if (starCol != null && !starCol.UserHasResized)
        {
          starCol.UserHasResized = true;
        }
      }
      else if (e.PropertyName == "Visible" && _isInitialized)
      {
        // When a column is hidden or shown, reset all columns to auto sizing. 
        // This prevents stale ActualWidth values from causing all the columns to stay at the same width on unhover.
        AssociatedObject.Dispatcher.BeginInvoke(
          System.Windows.Threading.DispatcherPriority.Loaded,
          new System.Action(ResetAllColumnsToAutoSize));
      }
    }

    // Reapply star sizing to all star columns so the grid recalculates proportions
    void RecalculateAllColumnWidths()
    {
      if (!_isInitialized || _starColumns.Count == 0) return;

      _isResizing = true;
      try
      {
        var visible = _starColumns.Where(sc => sc.Column.Visible);
        foreach (var starCol in visible)
        {
          starCol.Column.Width = new ColumnWidth(starCol.StarValue, ColumnWidthUnitType.Star);
        }
      }
      finally
      {
        _isResizing = false;
      }
    }

    // Reset all columns to auto sizing so remaining columns share the grid width equally
    void ResetAllColumnsToAutoSize()
    {
      if (!_isInitialized) return;

      _isResizing = true;
      try
      {
        foreach (var starCol in _starColumns)
        {
          // Visibility changes clear all user resizes, so every column shares the space again.
          starCol.UserHasResized = false;
        }
        RecalculateAllColumnWidths();
      }
      finally
      {
        _isResizing = false;
      }
    }

    class StarColumnInfo
    {
      public ColumnBase Column { get; set; }
      public double StarValue { get; set; }
      public bool UserHasResized { get; set; }
    }
  }
}
