/*
 * Decides whether two neighbouring spanned-cell fragments merge by comparing their contents. A
 * constructor flag decides whether fragments from different data grid contexts may merge. The
 * merged cell shows the first fragment's content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Xceed.Wpf.DataGrid
{
  internal sealed class DefaultSpannedCellSelector : SpannedCellSelector
  {
    private readonly bool m_canMergeMultipleContexts;

    internal DefaultSpannedCellSelector( bool canMergeMultipleContexts )
    {
      m_canMergeMultipleContexts = canMergeMultipleContexts;
    }

    protected internal override bool CanMergeMultipleContexts
    {
      get
      {
        return m_canMergeMultipleContexts;
      }
    }

    public override bool CanMerge( SpannedCellFragment x, SpannedCellFragment y )
    {
      if( ( x == null ) || ( y == null ) )
        return false;

      // Contexts are compared by reference; different contexts block the merge unless the flag
      // given at construction allows it.
      if( ! object.ReferenceEquals( x.DataGridContext, y.DataGridContext ) && ! this.CanMergeMultipleContexts )
        return false;

      // Default equality treats two null contents as equal, so two empty fragments merge.
      return EqualityComparer<object>.Default.Equals( x.Content, y.Content );
    }

    public override object SelectContent( IEnumerable<SpannedCellFragment> fragments )
    {
      // A null or empty sequence yields null content.
      SpannedCellFragment fragment = ( fragments != null ) ? fragments.FirstOrDefault() : null;

      if( fragment != null )
        return fragment.Content;

      return null;
    }
  }
}
