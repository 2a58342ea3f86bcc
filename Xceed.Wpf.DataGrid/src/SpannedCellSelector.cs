/*
 * Base spanned-cell selector whose defaults never merge fragments, never merge across data grid
 * contexts and select null content; subclasses override these.
 */
using System.Collections.Generic;

namespace Xceed.Wpf.DataGrid
{
  public class SpannedCellSelector
  {
    protected internal virtual bool CanMergeMultipleContexts
    {
      get
      {
        return false;
      }
    }

    public virtual bool CanMerge( SpannedCellFragment x, SpannedCellFragment y )
    {
      return false;
    }

    public virtual object SelectContent( IEnumerable<SpannedCellFragment> fragments )
    {
      return null;
    }
  }
}
