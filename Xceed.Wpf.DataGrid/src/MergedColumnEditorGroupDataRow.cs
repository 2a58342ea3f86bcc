/*
 * A MergedColumnEditorDataRow variant whose cells are MergedColumnEditorGroupDataCell instances,
 * with all other behaviour inherited.
 */
using System.ComponentModel;

namespace Xceed.Wpf.DataGrid
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  [Browsable(false)]
  public class MergedColumnEditorGroupDataRow : MergedColumnEditorDataRow
  {
    protected override Cell CreateCell(ColumnBase column)
    {
      return new MergedColumnEditorGroupDataCell();
    }
  }
}
