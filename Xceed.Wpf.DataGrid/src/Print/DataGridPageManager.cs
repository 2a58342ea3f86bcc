/*
 * Builds a separate, read-only DataGridControl from a source grid and a print view, places it in a
 * DataGridPageControl sized to the paginator's imageable area, and steps through it page by page
 * with an AutoScroller. The constructor creates the print grid and the page host. Initialize must
 * run before paging or dimension queries, because it copies columns, merged headers, detail
 * configurations and items, lays the page out, transfers the saved global state and creates the
 * scroller. Each scroll triggers UpdatePage, which lays the page out again and lets the
 * IPrintPageInit components update. Exceptions from these steps are stored in Error instead of
 * being thrown. Once an error is stored, or after Dispose (marked by a null paginator), most
 * operations do nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Xceed.Utils.Wpf;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid.Print
{
  // <summary>
  // This class is responsible for creating and managing a DataGridControl usable only for printing.
  // </summary>
  internal sealed class DataGridPageManager : IDisposable
  {
    /// <summary>
    /// Set at the start of Initialize, so a second call returns at once, even if the first call
    /// failed.
    /// </summary>
    private bool m_isInitialized;
    private DataGridControl m_sourceDataGridControl;
    private DataGridControl m_printDataGridControl;
    private DataGridPageControl m_pageControl;
    private DataGridPaginator m_paginator;
    private AutoScroller m_autoScroller;
    /// <summary>
    /// Holds the exception that first stopped a page step. Once it is set, the guarded methods
    /// return early, so later failures never overwrite it.
    /// </summary>
    private Exception m_error;

    internal DataGridPageManager( DataGridControl dataGridControl, PrintViewBase view, DataGridPaginator paginator )
    {
      if( dataGridControl == null )
        throw new ArgumentNullException( "dataGridControl" );
      if( view == null )
        throw new ArgumentNullException( "view" );
      if( paginator == null )
        throw new ArgumentNullException( "paginator" );

      this.m_sourceDataGridControl = dataGridControl;

      // The print grid is a new control built on the print view; it does not share its visual tree
      // with the source grid.
      this.m_printDataGridControl = DataGridPageManager.CreateDataGridForPrinting( dataGridControl, view );
      // The page control takes the source grid's DataContext, so bindings in the page style
      // resolve against the same data.
      this.m_pageControl = DataGridPageManager.CreateDataGridPageControl( this.m_printDataGridControl, view, dataGridControl.DataContext );

      this.m_paginator = paginator;
    }

    internal Visual View
    {
      get
      {
        return this.m_pageControl;
      }
    }

    internal bool IsInError
    {
      get
      {
        return ( this.m_error != null );
      }
    }

    internal Exception Error
    {
      get
      {
        return this.m_error;
      }
    }

    private bool IsInitialized
    {
      get
      {
        return this.m_isInitialized;
      }
    }

    private void SetIsInitialized()
    {
      this.m_isInitialized = true;
    }

    /// <summary>
    /// Disposal is detected by the paginator field, which Dispose clears with an atomic exchange.
    /// </summary>
    private bool IsDisposed
    {
      get
      {
        return ( this.m_paginator == null );
      }
    }

    /// <summary>
    /// The page control is sized and arranged to this rectangle, taken from the paginator in its
    /// current orientation.
    /// </summary>
    private Rect ViewRect
    {
      get
      {
        return this.m_paginator.GetOrientedImageableArea();
      }
    }


    internal void Initialize()
    {
      if( this.IsInitialized )
        return;

      this.SetIsInitialized();

      // Columns, detail configurations and items are copied into the print grid here, not in the
      // constructor.
      DataGridPageManager.PrepareDataGridForPrinting( this.m_sourceDataGridControl, m_printDataGridControl );

      // The first layout pass brings the print grid to life with its copied columns and data
      // before any state is restored into it.
      this.UpdatePage();

      if( !( this.IsInError ) && !( this.IsDisposed ) )
      {
        //We do not care about the GroupLevelDescriptions state in the print.
        SaveRestoreGlobalStateVisitor saveRestoreVisitor = new SaveRestoreGlobalStateVisitor( true );

        //We must save the state before the source data grid is unloaded and the print data grid is loaded.
        //The order between RestoreState, Unload and Load is important, otherwise we will get out of sync issues.
        saveRestoreVisitor.SaveState( this.m_sourceDataGridControl.DataGridContext );
        saveRestoreVisitor.RestoreState( this.m_printDataGridControl.DataGridContext );

        // A second layout pass so that the restored state (for example, expanded details) appears
        // before the first page is shown.
        this.UpdatePage();
      }

      // The scroller is created even after an error, as long as the manager is not disposed; only
      // the move to the first page (Home) is skipped in that case.
      if( !( this.IsDisposed ) )
      {
        this.m_autoScroller = DataGridPageManager.CreateAutoScroller( this.m_printDataGridControl );
        this.m_autoScroller.Scrolled += this.OnAutoScrollerScrolled;

        if( !( this.IsInError ) )
          this.m_autoScroller.Home();
      }
    }

    /// <summary>
    /// Returns false when in error or disposed; otherwise the scroller moves, and its Scrolled
    /// event lays the page out again through UpdatePage.
    /// </summary>
    internal bool MoveNextPage()
    {
      if( this.IsInError || this.IsDisposed )
        return false;

      return this.m_autoScroller.MoveNext();
    }

    internal bool HasMorePage()
    {
      if( this.IsInError || this.IsDisposed )
        return false;

      return this.m_autoScroller.CanMoveNext();
    }

    /// <summary>
    /// First undoes the previous page's preparation, then lays the page out again, then prepares it
    /// for output. Each step stops quietly if the one before it stored an error.
    /// </summary>
    internal void RefreshView()
    {
      if( this.IsInError || this.IsDisposed )
        return;

      this.RestorePage();
      this.UpdatePage();
      this.PreparePage();
    }

    /// <summary>
    /// These dimension and position queries forward to the scroller that Initialize creates, so
    /// they are only valid after Initialize.
    /// </summary>
    internal double GetFirstDirectionExtentDimension()
    {
      return this.m_autoScroller.GetFirstDirectionExtentDimension();
    }

    internal double GetSecondDirectionExtentDimension()
    {
      return this.m_autoScroller.GetSecondDirectionExtentDimension();
    }

    internal double GetFirstDirectionViewportDimension()
    {
      return this.m_autoScroller.GetFirstDirectionViewportDimension();
    }

    internal double GetSecondDirectionViewportDimension()
    {
      return this.m_autoScroller.GetSecondDirectionViewportDimension();
    }

    internal int GetFirstDirectionPosition()
    {
      return this.m_autoScroller.FirstDirectionPosition;
    }

    internal int GetSecondDirectionPosition()
    {
      return this.m_autoScroller.SecondDirectionPosition;
    }

    internal int GetLinearPosition()
    {
      return this.m_autoScroller.LinearPosition;
    }

    private void OnAutoScrollerScrolled( object sender, EventArgs e )
    {
      this.UpdatePage();
    }

    /// <summary>
    /// Width and Height are set explicitly before Measure and Arrange, so the page keeps exactly
    /// the imageable size. UpdateLayout then completes the layout synchronously.
    /// </summary>
    private void UpdatePage()
    {
      if( this.IsInError || this.IsDisposed )
        return;

      try
      {
        Rect imageableArea = this.ViewRect;
        this.m_pageControl.Height = imageableArea.Height;
        this.m_pageControl.Width = imageableArea.Width;
        this.m_pageControl.Measure( imageableArea.Size );
        this.m_pageControl.Arrange( imageableArea );
        this.m_pageControl.UpdateLayout();

        //Give a chance to the DataGridControl to do its private layout.
        DispatcherHelper.DoEvents( DispatcherPriority.ApplicationIdle );

        // DoEvents may run other queued work, which can include a Dispose, so disposal is checked
        // again before the components are used.
        if( !( this.IsDisposed ) )
        {
          foreach( IPrintPageInit printComponent in DataGridPageManager.GetPrintComponents( this.m_printDataGridControl ) )
          {
            printComponent.UpdatePage();
          }
        }
      }
      catch( Exception ex )
      {
        // The page stays in whatever partial state it reached; MoveNextPage and HasMorePage will
        // report false from now on.
        this.m_error = ex;
      }
    }

    private void PreparePage()
    {
      if( this.IsInError || this.IsDisposed )
        return;

      try
      {
        foreach( IPrintPageInit printComponent in DataGridPageManager.GetPrintComponents( m_printDataGridControl ) )
        {
          printComponent.PreparePage();
        }
      }
      catch( Exception ex )
      {
        this.m_error = ex;
      }
    }

    private void RestorePage()
    {
      if( this.IsInError || this.IsDisposed )
        return;

      try
      {
        foreach( IPrintPageInit printComponent in DataGridPageManager.GetPrintComponents( m_printDataGridControl ) )
        {
          printComponent.RestorePage();
        }
      }
      catch( Exception ex )
      {
        this.m_error = ex;
      }
    }


    /// <summary>
    /// If the print grid itself implements IPrintPageInit, it is the only component returned.
    /// Otherwise the IPrintPageInit elements are gathered by a depth-first walk of its descendants.
    /// </summary>
    private static IEnumerable<IPrintPageInit> GetPrintComponents( DataGridControl dataGridControl )
    {
      IPrintPageInit dataGridControlPrintPageInit = dataGridControl as IPrintPageInit;
      if( dataGridControlPrintPageInit != null )
        return new IPrintPageInit[] { dataGridControlPrintPageInit };

      Func<DependencyObject, bool> authorizeStrategy = item => ! ( item is IPrintPageInit );

      IEnumerable<IPrintPageInit> printComponents = TreeHelper.GetDescendants<IPrintPageInit>( new DepthFirstSearchTreeTraversalStrategy(), dataGridControl, null, authorizeStrategy );

      return printComponents;
    }

    private static DataGridControl CreateDataGridForPrinting( DataGridControl source, PrintViewBase view )
    {
      return new DataGridControl( view );
    }

    /// <summary>
    /// Builds the page host around the print grid and applies the view's PageStyle only when one is
    /// set.
    /// </summary>
    private static DataGridPageControl CreateDataGridPageControl( DataGridControl source, PrintViewBase view, object dataContext )
    {
      DataGridPageControl pageControl = new DataGridPageControl( source );

      pageControl.DataContext = dataContext;

      if( view.PageStyle != null )
        pageControl.Style = view.PageStyle;

      // The template is applied right away, before the grid is placed into DataGridHostDecorator,
      // instead of waiting for the first layout pass.
      pageControl.ApplyTemplate();
      pageControl.DataGridHostDecorator.Child = source;

      return pageControl;
    }


    private static AutoScroller CreateAutoScroller( DataGridControl printDataGridControl )
    {
      IAutoScrollerProvider autoScrollerProvider = printDataGridControl.ItemsHost as IAutoScrollerProvider;
      ScrollViewer scrollViewer = printDataGridControl.ScrollViewer;

      // The items host may supply its own scroller; otherwise a plain AutoScroller drives the
      // grid's ScrollViewer.
      var autoScroller = autoScrollerProvider != null ? autoScrollerProvider.CreateAutoScroller( scrollViewer ) : new AutoScroller( scrollViewer );

      PrintViewBase printView = printDataGridControl.GetView() as PrintViewBase;
      // Pages are walked in the order the print view specifies.
      if( printView != null )
        autoScroller.PagePrintOrder = printView.PagePrintOrder;

      return autoScroller;
    }

    private static void PrepareDataGridForPrinting( DataGridControl source, DataGridControl target )
    {
      // BeginInit and EndInit wrap the copy in try/finally, so the grid still leaves
      // initialization mode if copying throws.
      target.BeginInit();

      try
      {
        // Auto-generation is turned off so that the print grid shows exactly the copied columns
        // and details, nothing inferred from the data.
        target.AutoCreateDetailConfigurations = false;
        target.AutoCreateColumns = false;

        target.AsyncDataRetrievalTimeout = source.AsyncDataRetrievalTimeout;
        target.FlowDirection = source.FlowDirection;

        target.DefaultDetailConfiguration = source.DefaultDetailConfiguration;
        target.DefaultGroupConfiguration = source.DefaultGroupConfiguration;
        target.GroupConfigurationSelector = source.GroupConfigurationSelector;

        // The printed grid takes no edits, focus or keyboard navigation.
        target.ReadOnly = true;
        target.Focusable = false;
        target.NavigationBehavior = Xceed.Wpf.DataGrid.NavigationBehavior.None;

        // The stretch mode is read from the source view's TableView attached property; with no
        // view, it is None. It decides which star-sized widths are frozen in CopyColumnWidth.
        ColumnStretchMode columnStretchMode = ( source.View != null ? TableView.GetColumnStretchMode( source.View ) : ColumnStretchMode.None );

        DataGridPageManager.CopyColumnsConfiguration( source.DataGridContext.ColumnManager, target.DataGridContext.ColumnManager, columnStretchMode );
        DataGridPageManager.CopyDetailConfigurations( source.DetailConfigurations, target.DetailConfigurations, columnStretchMode );
      }
      finally
      {
        target.EndInit();
      }

      // Items are bound after EndInit. A source that is bound to an ICollectionView shares that
      // view; otherwise the grid's Items, itself a CollectionView, is used. Either way the print
      // grid reads the source's sorted and filtered view.
      target.ItemsSource = source.ItemsSource is System.ComponentModel.ICollectionView ? source.ItemsSource : source.Items;
    }

    /// <summary>
    /// Copies regular columns first, recording each source-to-target pair, and then rebuilds the
    /// merged-header hierarchy by using those pairs to find each merged column's children.
    /// </summary>
    private static void CopyColumnsConfiguration( ColumnHierarchyManager sourceManager, ColumnHierarchyManager targetManager, ColumnStretchMode columnStretchMode )
    {
      // DeferUpdate holds back column manager processing until the using block ends, so the many
      // additions are applied as one change.
      using( targetManager.DeferUpdate() )
      {
        Dictionary<ColumnBase, ColumnBase> columnMapping = new Dictionary<ColumnBase, ColumnBase>();

        MergedHeaderCollection sourceMergedHeaderCollection = sourceManager.MergedHeaders;
        ColumnCollection sourceColumnCollection = sourceManager.Columns;
        ColumnCollection targetColumnCollection = targetManager.Columns;

        //Create the columns and build the mapping dictionary.
        foreach( Column sourceColumn in
          from item in sourceColumnCollection
          select new { ColumnBase = item, Column = item as Column } into c
          where c.Column != null
          select c.Column )
        {
          // Only entries that are Column are copied; any other ColumnBase in the collection is
          // skipped.
          Column targetColumn = Column.Create( sourceColumn.FieldName, sourceColumn.Title, sourceColumn.GetDisplayMemberBinding() );

          targetColumn.Title = sourceColumn.Title;
          targetColumn.TitleTemplate = sourceColumn.TitleTemplate;
          targetColumn.TitleTemplateSelector = sourceColumn.TitleTemplateSelector;

          targetColumn.CellContentStringFormat = sourceColumn.CellContentStringFormat;
          targetColumn.CellContentTemplate = sourceColumn.CellContentTemplate;
          targetColumn.CellContentTemplateSelector = sourceColumn.CellContentTemplateSelector;
          targetColumn.CellHorizontalContentAlignment = sourceColumn.CellHorizontalContentAlignment;
          targetColumn.CellVerticalContentAlignment = sourceColumn.CellVerticalContentAlignment;

          targetColumn.GroupConfiguration = sourceColumn.GroupConfiguration;
          targetColumn.GroupValueStringFormat = sourceColumn.GroupValueStringFormat;
          targetColumn.GroupValueTemplate = sourceColumn.GroupValueTemplate;
          targetColumn.GroupValueTemplateSelector = sourceColumn.GroupValueTemplateSelector;

          targetColumn.DefaultCulture = sourceColumn.DefaultCulture;
          targetColumn.TextTrimming = sourceColumn.TextTrimming;
          targetColumn.TextWrapping = sourceColumn.TextWrapping;
          targetColumn.ForeignKeyConfiguration = sourceColumn.ForeignKeyConfiguration;

          targetColumn.Visible = sourceColumn.Visible;
          targetColumn.VisiblePosition = sourceColumn.VisiblePosition;

          targetColumn.Description = sourceColumn.Description;

          DataGridPageManager.CopyColumnWidth( sourceColumn, targetColumn, columnStretchMode );

          columnMapping.Add( sourceColumn, targetColumn );
          targetColumnCollection.Add( targetColumn );
        }

        // MainColumn is carried over only when the source's main column was one of the copied
        // columns.
        if( sourceColumnCollection.MainColumn != null )
        {
          ColumnBase mainColumn;
          if( columnMapping.TryGetValue( sourceColumnCollection.MainColumn, out mainColumn ) )
            targetColumnCollection.MainColumn = mainColumn;
        }

        //Create the possible hierarchy of merged columns and merged header.
        for( int nHeader = sourceMergedHeaderCollection.Count - 1; nHeader >= 0; nHeader-- )
        {
          // Headers are read from last to first and each copy is inserted at index 0, so the order
          // is kept. Source [A, B]: B is inserted giving [B], then A giving [A, B]. Lower headers
          // are built first.
          MergedHeader sourceMergedHeader = sourceMergedHeaderCollection[ nHeader ];

          MergedHeader targetMergedHeader = new MergedHeader();
          targetManager.MergedHeaders.Insert( 0, targetMergedHeader );

          MergedColumnCollection sourceMergedColumnCollection = sourceMergedHeader.MergedColumns;
          MergedColumnCollection targetMergedColumnCollection = targetMergedHeader.MergedColumns;

          foreach( MergedColumn sourceMergedColumn in sourceMergedColumnCollection )
          {
            MergedColumn targetMergedColumn = new MergedColumn();

            targetMergedColumn.FieldName = sourceMergedColumn.FieldName;
            targetMergedColumn.Title = sourceMergedColumn.Title;
            targetMergedColumn.TitleTemplate = sourceMergedColumn.TitleTemplate;
            targetMergedColumn.TitleTemplateSelector = sourceMergedColumn.TitleTemplateSelector;
            targetMergedColumn.TextTrimming = sourceMergedColumn.TextTrimming;
            targetMergedColumn.TextWrapping = sourceMergedColumn.TextWrapping;
            targetMergedColumn.Visible = sourceMergedColumn.Visible;
            targetMergedColumn.VisiblePosition = sourceMergedColumn.VisiblePosition;

            DataGridPageManager.CopyColumnWidth( sourceMergedColumn, targetMergedColumn, columnStretchMode );

            // A child is attached only if it is already in the mapping: a copied column, or a
            // merged column from a header with a higher index. Children that are not found are
            // dropped.
            foreach( ColumnBase childColumn in sourceMergedColumn.ChildColumns )
            {
              ColumnBase mappedChildColumn;
              if( columnMapping.TryGetValue( childColumn, out mappedChildColumn ) )
              {
                targetMergedColumn.ChildColumns.Add( mappedChildColumn );
              }
            }

            // Registering the merged column lets merged columns in headers with lower indices
            // refer to it as a child.
            columnMapping.Add( sourceMergedColumn, targetMergedColumn );
            targetMergedColumnCollection.Add( targetMergedColumn );
          }
        }
      }
    }

    /// <summary>
    /// Rebuilds each detail configuration with auto-generation and default headers and footers
    /// turned off, then recurses into nested detail configurations, so the whole tree is copied.
    /// </summary>
    private static void CopyDetailConfigurations( DetailConfigurationCollection sourceDetailConfigurations, DetailConfigurationCollection targetDetailConfigurations, ColumnStretchMode columnStretchMode )
    {
      for( int n = 0; n < sourceDetailConfigurations.Count; n++ )
      {
        DetailConfiguration sourceDetailConfiguration = sourceDetailConfigurations[ n ];
        DetailConfiguration targetDetailConfiguration = new DetailConfiguration();

        targetDetailConfiguration.UseDefaultHeadersFooters = false;
        targetDetailConfiguration.AutoCreateDetailConfigurations = false;
        targetDetailConfiguration.AutoCreateColumns = false;

        DataGridPageManager.CopyColumnsConfiguration( sourceDetailConfiguration.ColumnManager, targetDetailConfiguration.ColumnManager, columnStretchMode );

        targetDetailConfiguration.AutoCreateForeignKeyConfigurations = sourceDetailConfiguration.AutoCreateForeignKeyConfigurations;

        targetDetailConfiguration.Title = sourceDetailConfiguration.Title;
        targetDetailConfiguration.TitleTemplate = sourceDetailConfiguration.TitleTemplate;
        targetDetailConfiguration.RelationName = sourceDetailConfiguration.RelationName;

        targetDetailConfiguration.ItemContainerStyle = sourceDetailConfiguration.ItemContainerStyle;
        targetDetailConfiguration.ItemContainerStyleSelector = sourceDetailConfiguration.ItemContainerStyleSelector;

        targetDetailConfiguration.DefaultDetailConfiguration = sourceDetailConfiguration.DefaultDetailConfiguration;

        targetDetailConfiguration.DefaultGroupConfiguration = sourceDetailConfiguration.DefaultGroupConfiguration;
        targetDetailConfiguration.GroupConfigurationSelector = sourceDetailConfiguration.GroupConfigurationSelector;

        // The same header and footer objects are added to the target; they are not cloned.
        for( int i = 0; i < sourceDetailConfiguration.Headers.Count; i++ )
        {
          targetDetailConfiguration.Headers.Add( sourceDetailConfiguration.Headers[ i ] );
        }
        for( int i = 0; i < sourceDetailConfiguration.Footers.Count; i++ )
        {
          targetDetailConfiguration.Footers.Add( sourceDetailConfiguration.Footers[ i ] );
        }

        targetDetailConfigurations.Add( targetDetailConfiguration );

        DataGridPageManager.CopyDetailConfigurations( sourceDetailConfiguration.DetailConfigurations, targetDetailConfiguration.DetailConfigurations, columnStretchMode );
      }
    }

    /// <summary>
    /// Gives the target a fixed width. Star widths are left unset only for the columns the stretch
    /// mode will still stretch. With mode Last, the last visible star column is skipped, while
    /// another star column whose ActualWidth is 120 gets a width of 120.
    /// </summary>
    private static void CopyColumnWidth( ColumnBase sourceColumn, ColumnBase destinationColumn, ColumnStretchMode mode )
    {
      double width;

      ColumnWidth columnWidth = sourceColumn.Width;
      if( columnWidth.UnitType == ColumnWidthUnitType.Star )
      {
        switch( mode )
        {
          case ColumnStretchMode.All:
            return;
          case ColumnStretchMode.First:
            // With mode None, or for columns the mode does not cover, the switch falls through and
            // the star width is replaced by the measured ActualWidth.
            if( sourceColumn.IsFirstVisible )
              return;
            break;
          case ColumnStretchMode.Last:
            if( sourceColumn.IsLastVisible )
              return;
            break;

        }
        width = sourceColumn.ActualWidth;
      }
      else
      {
        // Non-star widths copy their numeric value as is.
        width = sourceColumn.Width.Value;
      }

      destinationColumn.Width = width;
    }

    #region IDisposable Members

    public void Dispose()
    {
      this.Dispose( true );
      GC.SuppressFinalize( this );
    }

    private void Dispose( bool disposing )
    {
      // The atomic exchange lets only the first caller, whether an explicit Dispose or the
      // finalizer, do the cleanup; any later call finds null and returns.
      DataGridPaginator paginator = Interlocked.Exchange( ref this.m_paginator, null );
      if( paginator == null )
        return;

      // From the finalizer (disposing false), no WPF objects are touched; only the references are
      // dropped.
      if( disposing )
      {
        // Undoes the current page's preparation, unless a stored error means the page may be in an
        // unknown state.
        if( !( this.IsInError ) && ( this.m_printDataGridControl != null ) )
        {
          try
          {
            foreach( IPrintPageInit printComponent in DataGridPageManager.GetPrintComponents( this.m_printDataGridControl ) )
            {
              printComponent.RestorePage();
            }
          }
          catch( Exception ex )
          {
            this.m_error = ex;
          }
        }

        if( this.m_printDataGridControl != null )
        {
          PrintViewBase printView = ( m_printDataGridControl.GetView() as PrintViewBase );

          this.m_printDataGridControl.CleanUpAfterUnload();

          if( printView != null )
            this.m_printDataGridControl.RemovePrintViewFromLogicalTree( printView );

          // Clearing ItemsSource detaches the print grid from the source's collection view.
          this.m_printDataGridControl.ItemsSource = null;
        }

        if( this.m_pageControl != null )
        {
          this.m_pageControl.DataContext = null;
          // Takes the print grid out of the page control so that neither one keeps the other in a
          // tree.
          this.m_pageControl.DataGridHostDecorator.Child = null;
        }

        if( this.m_autoScroller != null )
          this.m_autoScroller.Scrolled -= this.OnAutoScrollerScrolled;
      }

      this.m_sourceDataGridControl = null;
      this.m_printDataGridControl = null;
      this.m_pageControl = null;
      this.m_autoScroller = null;

      this.m_paginator = null;
    }

    /// <summary>
    /// Only releases field references; see the disposing branch above.
    /// </summary>
    ~DataGridPageManager()
    {
      this.Dispose( false );
    }


    #endregion
  }
}
