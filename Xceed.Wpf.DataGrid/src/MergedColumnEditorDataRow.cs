/*
 * A data row that creates MergedColumnEditorDataCell cells and uses its own default style key.
 * After the base handling of a left mouse press, it moves keyboard focus to the first visible cell
 * in view.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
  // Inherits from DataRow to have an editor
  [EditorBrowsable(EditorBrowsableState.Never)]
  [Browsable(false)]
  public class MergedColumnEditorDataRow : DataRow
  {
    internal protected override void PrepareDefaultStyleKey(ViewBase view)
    {
      ViewBase.SetDefaultStyleKey(this, view, typeof(MergedColumnEditorDataRow), FrameworkElement.DefaultStyleKeyProperty);
    }
    
    protected override Cell CreateCell( ColumnBase column )
    {
      return new MergedColumnEditorDataCell();
    }

    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
      base.OnMouseLeftButtonDown(e);
      this.SetCellFocus();
    }  

    internal void SetCellFocus()
    {
      // Collapsed or hidden cells are skipped. If no cell in view is Visible, focus is left
      // unchanged.
      var visibleCell = this.CellsInView.FirstOrDefault(cell => cell.Visibility == Visibility.Visible);

      if (visibleCell == null)
        return;

      visibleCell.Focus();
    }  
  }
}
