/*
 * A group variant of MergedColumnEditorDataCell that adds no members.
 */
using System.ComponentModel;

namespace Xceed.Wpf.DataGrid
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  [Browsable(false)]
  public class MergedColumnEditorGroupDataCell : MergedColumnEditorDataCell
  {
  }
}
