/*
 * Holds the columns of one MergedHeader. Only MergedColumn items are accepted, and each added one
 * gets its ParentMergedHeader pointed at that header. On removal, that link is cleared only if it
 * still points at the same header. The public MainColumn setter ignores assignments, so
 * SetMainColumn is the internal route that writes the base value.
 */
using System;

namespace Xceed.Wpf.DataGrid
{
  public class MergedColumnCollection : ColumnCollection
  {
    /// <summary>
    /// The header passed at construction; it is stamped onto added columns and compared against on
    /// removal.
    /// </summary>
    private readonly MergedHeader m_owner;

    internal MergedColumnCollection( MergedHeader owner, ILogicalParent parent )
      : base( parent )
    {
      // A null owner is rejected because every add would otherwise stamp null as the parent
      // header.
      if( owner == null )
        throw new ArgumentNullException( "owner" );
      m_owner = owner;
    }

    internal MergedColumnCollection( MergedHeader owner )
    {
      if( owner == null )
        throw new ArgumentNullException( "owner" );
      m_owner = owner;
    }

    public override ColumnBase MainColumn
    {
      get
      {
        return base.MainColumn;
      }
      set
      {
        // Do not allow to be directly set
        return;
      }
    }

    internal void SetMainColumn( ColumnBase column )
    {
      base.MainColumn = column;
    }

    // This will fail if someone really only wants to add a ColumnBase to MergedColumnCollection.
    protected override void OnItemAdding( int index, ColumnBase item )
    {
      MergedColumn mergedColumn = item as MergedColumn;

      if( mergedColumn == null )
        throw new ArgumentException( "Only a MergedColumn can be added to this collection.", "item" );

      mergedColumn.ParentMergedHeader = m_owner;

      base.OnItemAdding( index, item );
    }

    protected override void OnItemRemoved( int index, ColumnBase item )
    {
      MergedColumn removedItem = ( MergedColumn )item;
      // A column already reassigned to a different header keeps that link instead of being reset
      // to null.
      if( removedItem.ParentMergedHeader == m_owner )
        removedItem.ParentMergedHeader = null;

      base.OnItemRemoved( index, item );
    }
  }
}
