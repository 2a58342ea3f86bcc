/*
 * Decides whether the print table view may auto-scroll right, and blocks it when the fixed columns
 * are already wider than the viewport. An instance wraps either a DataGridVirtualizingPanel or a
 * PrintTableViewItemsHost, whichever its constructor received. The private helpers check the items
 * host first, then the panel, to find the data grid context, the scroll info and the laid-out
 * containers.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Linq;
using System.Windows;
using Xceed.Wpf.DataGrid;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid.Print
{
  internal class PrintTableViewAutoScroller : AutoScroller
  {
    private readonly DataGridVirtualizingPanel m_itemsPanel;
    private readonly PrintTableViewItemsHost m_itemsHost;

    internal PrintTableViewAutoScroller( ScrollViewer scrollViewer, DataGridVirtualizingPanel printVirtualizingStackPanel )
      : base( scrollViewer )
    {
      m_itemsPanel = printVirtualizingStackPanel;
    }

    internal PrintTableViewAutoScroller( ScrollViewer scrollViewer, PrintTableViewItemsHost itemsHost )
      : base( scrollViewer )
    {
      m_itemsHost = itemsHost;
    }



    /// <summary>
    /// Returns false when there is no PrintTableView, and defers to the base when there are no
    /// fixed columns. Otherwise the first container that is a row decides the result: if its cells
    /// host is not a FixedCellPanel, or its fixed width fits in the viewport, the base decides; if
    /// the fixed width is larger, it returns false. For example, with a 500-wide viewport and 600
    /// of fixed width, scrolling right is refused.
    /// </summary>
    public override bool CanScrollRight()
    {
      DataGridContext context = this.GetDataGridContext();
      DataGridControl control = ( context != null ) ? context.DataGridControl : null;
      PrintTableView printView = ( control != null ) ? control.GetView() as PrintTableView : null;
      if( printView == null )
        return false;

      if( printView.FixedColumnCount == 0 )
        return base.CanScrollRight();

      System.Windows.Controls.Primitives.IScrollInfo scrollInfo = this.GetScrollInfo();
      if( scrollInfo == null )
        return false;

      double viewportWidth = scrollInfo.ViewportWidth;

      foreach( UIElement container in GetLayoutedContainers() )
      {
        Row row = Row.FromContainer( container );
        if( row == null )
          continue;

        FixedCellPanel panel = row.CellsHostPanel as FixedCellPanel;
        if( panel == null )
          break;

        double fixedWidth = panel.GetFixedWidth();
        if( fixedWidth <= viewportWidth )
          break;

        return false;
      }

      return base.CanScrollRight();
    }

    private DataGridContext GetDataGridContext()
    {
      if( m_itemsHost != null )
        return DataGridControl.GetDataGridContext( m_itemsHost );

      if( m_itemsPanel != null )
        return DataGridControl.GetDataGridContext( m_itemsPanel );

      return null;
    }

    private System.Windows.Controls.Primitives.IScrollInfo GetScrollInfo()
    {
      if( m_itemsHost != null )
        return m_itemsHost;

      // The panel is used as scroll info only if it implements IScrollInfo; otherwise null is
      // returned and CanScrollRight returns false.
      if( m_itemsPanel != null )
        return m_itemsPanel as System.Windows.Controls.Primitives.IScrollInfo;

      return null;
    }

    private IEnumerable<UIElement> GetLayoutedContainers()
    {
      if( m_itemsHost != null )
        return m_itemsHost.GetLayoutedContainers();

      if( m_itemsPanel != null )
        return m_itemsPanel.Children.Cast<UIElement>();

      // With neither source set, the row check finds no containers and CanScrollRight falls
      // through to the base.
      return Enumerable.Empty<UIElement>();
    }
  }
}
