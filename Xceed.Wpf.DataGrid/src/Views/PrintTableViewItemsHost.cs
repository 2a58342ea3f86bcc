/*
 * Lays out a data grid's item containers as print pages. Measuring generates one vertical page of
 * containers, starting at the item index held in the vertical offset, and arranging stacks those
 * containers top to bottom, shifted left by the horizontal offset. The vertical offset and extent
 * count items, while the horizontal offset, extent width and viewport width are pixels, taken from
 * the widest container measured for each detail relation name. Scrolling calls move these offsets
 * and then regenerate the page or only re-arrange it, and PageRight also sets compensation offsets
 * so that page edges fall between columns. The IPrintPageInit calls let a print loop hide
 * out-of-page elements, restore them, and pump the dispatcher until placeholder items have loaded.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Xceed.Wpf.DataGrid.Print;
using Xceed.Wpf.DataGrid.Views;
using Xceed.Utils.Wpf;
using System;
using System.Windows.Media;

namespace Xceed.Wpf.DataGrid.Views
{
  /// <summary>
  /// Acts as its own IScrollInfo, so the owning ScrollViewer reads the extent, viewport and offset
  /// values this class recomputes after each page generation.
  /// </summary>
  public sealed class PrintTableViewItemsHost : DataGridItemsHost, IScrollInfo, IDeferableScrollInfoRefresh, IAutoScrollerProvider, IPrintPageInit
  {
    #region Public constructors

    public PrintTableViewItemsHost()
    {
    }

    #endregion Public constructors

    #region Private and protected methods

    /// <summary>
    /// Returns this, so explicit IScrollInfo members can be called by name without a cast at each
    /// use.
    /// </summary>
    private IScrollInfo ScrollInfo
    {
      get
      {
        return this;
      }
    }

    #region MeasureOverride and ArrangeOverride methods

    /// <summary>
    /// Clears the per-context width caches and the set of contexts whose star-sized columns were
    /// resolved, so each measure pass rebuilds widths from the containers generated in that pass
    /// only.
    /// </summary>
    protected override Size MeasureOverride( Size availableSize )
    {
      m_cachedContainerDesiredWidth.Clear();
      m_cachedContainerRealDesiredWidth.Clear();
      m_autoWidthCalculatedDataGridContextList.Clear();
      // Kept because the parameterless regeneration used by scrolling has no size of its own and
      // reuses this one, as do GetNewDesiredSize and the row measurement.
      m_lastMeasureAvailableSize = availableSize;

      // forceMeasure is true here, so even reused containers are measured again and feed the
      // freshly cleared width caches.
      TableViewPage layoutedPage = this.GeneratePageAndUpdateIScrollInfoValues( availableSize, true );

      return this.GetNewDesiredSize( layoutedPage );
    }

    /// <summary>
    /// Only containers whose own Index, or whose RelatedTo item index, lies within Start..End of
    /// the inner page are placed, in ascending Index order. Each goes at the running sum of the
    /// heights above it: heights 20, 30 and 25 give tops 0, 20 and 50. Sticky headers carry the
    /// index of the item they were generated for in RelatedTo, so they are placed when that item is
    /// on the page even if their own index is earlier.
    /// </summary>
    protected override Size ArrangeOverride( Size finalSize )
    {
      HashSet<UIElement> arrangedElements = new HashSet<UIElement>();

      if( m_lastGeneratedPage != TableViewPage.Empty )
      {
        TableViewPageInfo pageInfo = m_lastGeneratedPage.InnerPage;
        int firstRealizedIndex = pageInfo.Start;
        int lastRealizedIndex = pageInfo.End;

        double y = 0;
        foreach( UIElement container in m_layoutedContainers
          .Select( ci => new { ci, ci.Index } )
          .Select( c => new { c, RelatedTo = c.ci.RelatedTo } )
          .Where( c => c.c.Index >= firstRealizedIndex && c.c.Index <= lastRealizedIndex
                    || c.RelatedTo >= firstRealizedIndex && c.RelatedTo <= lastRealizedIndex )
          .OrderBy( c => c.c.Index )
          .Select( c => c.c.ci.Container ) )
        {
          arrangedElements.Add( container );
          this.ArrangeContainer( container, -m_horizontalOffset, y );
          // RenderSize is read after Arrange, so it reflects the height just given, which
          // ArrangeContainer takes from DesiredSize.
          y += container.RenderSize.Height;
        }
      }

      // Every child not placed above, such as a container kept from an earlier page, is arranged
      // into an empty rectangle so it takes no room on the printed page.
      foreach( UIElement child in this.Children )
      {
        if( !arrangedElements.Contains( child ) )
        {
          this.ArrangeContainerOutOfView( child );
        }
      }

      m_lastLayoutedPage = m_lastGeneratedPage;
      // A bring-into-view request covers a single layout pass; resetting it makes the next measure
      // start again from the vertical offset, which GeneratePageAndUpdateIScrollInfoValues has
      // already moved to the page start.
      m_indexToBringIntoView = -1;

      return finalSize;
    }

    #endregion MeasureOverride and ArrangeOverride methods

    #region Item bring-into-view and scrolling methods (BringIntoViewCore, MakeVisible, ScrollBy..., SetScrollOffset)

    /// <summary>
    /// Unless bring-into-view is delayed, nothing happens when no page exists yet or when the index
    /// is already within Start (inclusive) and End (exclusive) of the last page. Otherwise the
    /// index is stored and the next measure builds the page starting at it, as long as it is not
    /// past the last item.
    /// </summary>
    protected override void BringIntoViewCore( int index )
    {
      if( !this.DelayBringIntoView )
      {
        if( m_lastGeneratedPage == TableViewPage.Empty )
          return;

        TableViewPageInfo pageInfo = m_lastGeneratedPage.InnerPage;
        if( ( index >= pageInfo.Start ) && ( index < pageInfo.End ) )
          return;
      }

      this.InvalidateMeasure();
      m_indexToBringIntoView = index;
    }

    #endregion Item bring-into-view and scrolling methods (BringIntoViewCore, MakeVisible, ScrollBy..., SetScrollOffset)

    #region DataItemsHost event handler methods

    /// <summary>
    /// Adds, removes and resets only invalidate measure; the next MeasureOverride rebuilds the page
    /// with forced measurement, which also recomputes the widths.
    /// </summary>
    protected override void OnItemsAdded()
    {
      this.InvalidateMeasure();
    }

    protected override void OnItemsRemoved( IList<DependencyObject> containers )
    {
      this.InvalidateMeasure();
    }

    protected override void OnItemsReset()
    {
      this.InvalidateMeasure();
    }

    /// <summary>
    /// Each removed container is hidden, taken out of Children and dropped from the tracked list,
    /// so neither arrange nor the print element enumeration sees it again.
    /// </summary>
    protected override void OnContainersRemoved( IList<DependencyObject> removedContainers )
    {
      foreach( UIElement element in removedContainers )
      {
        this.ClearContainer( element );
        this.Children.Remove( element );

        ContainerInfo containerInfo = null;
        // Negative indexes mark entries that were carried over without a realized position, and
        // they are removed from the collection as well.
        if( m_layoutedContainers.TryGetValue( element, out containerInfo ) )
          m_layoutedContainers.Remove( containerInfo );
      }
    }

    /// <summary>
    /// Candidates are only collapsed; they stay in Children so the generator can hand them back
    /// without re-adding them to the panel.
    /// </summary>
    protected override void OnRecyclingCandidatesCleaned( IList<DependencyObject> recyclingCandidates )
    {
      foreach( UIElement element in recyclingCandidates )
      {
        this.ClearContainer( element );
      }
    }

    #endregion DataItemsHost event handler methods

    #region Page and generation methods

    /// <summary>
    /// Yields the tracked containers of the last generation pass, including kept non-recyclable
    /// ones, in the collection's dictionary order rather than sorted by index.
    /// </summary>
    internal IEnumerable<UIElement> GetLayoutedContainers()
    {
      return m_layoutedContainers.Select( item => item.Container );
    }

    #region ScrollViewer notification methods

    /// <summary>
    /// Does nothing until a ScrollViewer has assigned itself as owner.
    /// </summary>
    private void InvalidateScrollInfo()
    {
      ScrollViewer scrollOwner = this.ScrollInfo.ScrollOwner;

      if( scrollOwner == null )
        return;

      scrollOwner.InvalidateScrollInfo();
    }

    #endregion ScrollViewer notification methods

    #region Container's preparation methods (MeasureContainer, ArrangeContainer, ArrangeContainerOutOfView)

    /// <summary>
    /// The first row-like container of each context name is measured at the available width with
    /// unbounded height after resetting ColumnStretchingCalculated, so star-sized columns get
    /// widths; the name is recorded only once the manager reports the calculation, so later rows of
    /// that context skip this step. Every container then gets an unbounded measure, and the largest
    /// desired width per context name is cached, plus the largest RealDesiredSize width for header
    /// and footer items that host a PassiveLayoutDecorator.
    /// </summary>
    private void MeasureContainer( UIElement container )
    {
      DataGridContext container_dataGridContext = DataGridControl.GetDataGridContext( container );
      string container_dataGridContextName = this.GetDataGridContextName( container, container_dataGridContext );
      bool isRowContainer = this.ContainerIsRow( container );

      // The master context maps to an empty name, so all master rows share one entry in this set
      // and in the width caches.
      if( !m_autoWidthCalculatedDataGridContextList.Contains( container_dataGridContextName ) && ( isRowContainer == true ) )
      {
        // We need to measure the row once with an infinite width in order 
        // to enable any "star sizing" implemented columns.

        container_dataGridContext.ColumnStretchingManager.ColumnStretchingCalculated = false;
        container.Measure( new Size( this.m_lastMeasureAvailableSize.Width, Double.PositiveInfinity ) );

        // Wit this measure, every column implementing star sizing have an actual width.
        // Now we need to know their real desired size once we have the access to their actual width.
        if( container_dataGridContext.ColumnStretchingManager.ColumnStretchingCalculated == true )
        {
          m_autoWidthCalculatedDataGridContextList.Add( container_dataGridContextName );
        }
      }
      else
      {
        // Invalidate the measure of all child elements in the container's visual tree.
        container.InvalidateMeasure();

        Row container_row = Row.FromContainer( container );

        if( container_row != null )
        {
          var child = container_row.CellsHostPanel;

          // Walks from the cells host up to the container, invalidating each level, because
          // invalidating the container alone would leave descendants with still-valid layouts
          // unmeasured.
          while( child != null && child != container )
          {
            child.InvalidateMeasure();
            child = VisualTreeHelper.GetParent( child ) as UIElement;
          }
        }
      }

      // An unbounded width lets the container report its full natural width, which becomes the
      // extent that horizontal paging walks through.
      container.Measure( new Size( double.PositiveInfinity, double.PositiveInfinity ) );

      double desiredWidth, cachedWidth;
      double containerDesiredWidth = container.DesiredSize.Width;
      // Only the widest container is kept per context: rows of 300, 320 and 310 pixels in one
      // context leave 320 cached.
      if( m_cachedContainerDesiredWidth.TryGetValue( container_dataGridContextName, out cachedWidth ) )
      {
        if( cachedWidth < containerDesiredWidth )
          m_cachedContainerDesiredWidth[ container_dataGridContextName ] = containerDesiredWidth;
      }
      else
      {
        m_cachedContainerDesiredWidth.Add( container_dataGridContextName, containerDesiredWidth );
      }

      // The cast yields null for anything that is not a HeaderFooterItem, and
      // GetPassiveLayoutDecorator then returns null, so rows never reach the real-desired-width
      // cache.
      PassiveLayoutDecorator realDesiredSizeContainer = this.GetPassiveLayoutDecorator( container as HeaderFooterItem );

      // Only HeaderFooterItems will have a child PassiveLayoutDecorator
      if( realDesiredSizeContainer != null )
      {
        desiredWidth = realDesiredSizeContainer.RealDesiredSize.Width;
        if( m_cachedContainerRealDesiredWidth.TryGetValue( container_dataGridContextName, out cachedWidth ) )
        {
          if( cachedWidth < desiredWidth )
            m_cachedContainerRealDesiredWidth[ container_dataGridContextName ] = desiredWidth;
        }
        else
        {
          m_cachedContainerRealDesiredWidth.Add( container_dataGridContextName, desiredWidth );
        }
      }
    }

    /// <summary>
    /// Width comes from the shared per-context cache, so all containers of one context get the same
    /// arranged width, while height is each container's own desired height; ArrangeOverride passes
    /// a negated horizontal offset to shift content left.
    /// </summary>
    private void ArrangeContainer( UIElement container, double horizontalOffset, double verticalOffset )
    {
      Point arrangedPos = new Point( horizontalOffset, verticalOffset );
      DataGridContext container_dataGridContext = DataGridControl.GetDataGridContext( container );
      string container_dataGridContextName = this.GetDataGridContextName( container, container_dataGridContext );
      Size arrangedSize = new Size( this.GetContainerWidth( container_dataGridContextName ), container.DesiredSize.Height );

      container.Arrange( new Rect( arrangedPos, arrangedSize ) );
    }

    private void ArrangeContainerOutOfView( UIElement container )
    {
      container.Arrange( new Rect() );
    }

    /// <summary>
    /// Looks only at the first visual child and, when that is not a decorator, at that child's
    /// first child; a decorator deeper than two levels is not found.
    /// </summary>
    private PassiveLayoutDecorator GetPassiveLayoutDecorator( HeaderFooterItem item )
    {
      if( item == null || VisualTreeHelper.GetChildrenCount( item ) == 0 )
        return null;

      DependencyObject child = VisualTreeHelper.GetChild( item, 0 );
      if( child == null )
        return null;

      PassiveLayoutDecorator realDesiredSizeContainer = child as PassiveLayoutDecorator;
      if( realDesiredSizeContainer == null && VisualTreeHelper.GetChildrenCount( child ) > 0 )
        realDesiredSizeContainer = VisualTreeHelper.GetChild( child, 0 ) as PassiveLayoutDecorator;

      return realDesiredSizeContainer;
    }

    /// <summary>
    /// Picks the cached desired width of the context, or the synchronized width when none is
    /// cached; the master context (empty name) never goes below the synchronized width; a result of
    /// zero falls back to the real desired width, which is itself zero when absent. Example: master
    /// cached 500 with synchronized 650 gives 650; an uncached detail with synchronized 0 gives its
    /// real desired width or 0.
    /// </summary>
    private double GetContainerWidth( string dataGridContextName )
    {
      // This need to be calculated in case SynchronizeDetachedScrollViewerWidth is True.
      double synchronizedWidth = this.GetSynchronizedExtentWidth();

      double arrangedWidth = 0d;

      // Try to retrieve the desired width from the non-relation dataGridContextName
      bool success = m_cachedContainerDesiredWidth.TryGetValue( dataGridContextName, out arrangedWidth );

      if( !success )
      {
        // The expected 'm_cachedContainerDesiredWidth' does not contain a value for the expected dataGridContextName. 
        // Maybe the container is a relation...
        // Use the synchronized extent width value instead.
        arrangedWidth = synchronizedWidth;
      }

      if( string.IsNullOrEmpty( dataGridContextName ) )
      {
        arrangedWidth = Math.Max( synchronizedWidth, arrangedWidth );
      }

      if( arrangedWidth == 0 )
      {
        // This is a Relation and its width could not be calculated.

        m_cachedContainerRealDesiredWidth.TryGetValue( dataGridContextName, out arrangedWidth );
      }

      return arrangedWidth;
    }

    /// <summary>
    /// Zero when there is no owner or the owner is not a DataGridScrollViewer, which leaves the
    /// cached widths alone to decide.
    /// </summary>
    private double GetSynchronizedExtentWidth()
    {
      DataGridScrollViewer scrollViewer = this.ScrollInfo.ScrollOwner as DataGridScrollViewer;

      if( scrollViewer == null )
        return 0d;

      return scrollViewer.SynchronizedScrollViewersWidth;
    }

    /// <summary>
    /// Largest cached width across all contexts, using a context's real desired width when its
    /// cached width is zero; this feeds the extent width.
    /// </summary>
    private double GetMaxDesiredWidth()
    {
      double maxDesiredWidth = 0d;
      double desiredWidth;

      foreach( var currentDesiredWidth in m_cachedContainerDesiredWidth )
      {
        desiredWidth = currentDesiredWidth.Value;

        if( desiredWidth == 0 )
        {
          // This is a Relation and its width could not be calculated.
          m_cachedContainerRealDesiredWidth.TryGetValue( currentDesiredWidth.Key, out desiredWidth );
        }

        if( desiredWidth > maxDesiredWidth )
          maxDesiredWidth = desiredWidth;
      }

      return maxDesiredWidth;
    }

    /// <summary>
    /// A page that shows fewer items than ExtentHeight (more pages follow) fills the available
    /// height, or takes the inner page Size when the height is unbounded; a page holding everything
    /// takes the smaller of the available height and the outer page Size. Example: Length 40 of 100
    /// items with 800 available gives 800; all 10 items with Size 300 and 800 available gives 300.
    /// </summary>
    private Size GetNewDesiredSize( TableViewPage pageInfo )
    {
      double desiredHeight;

      double availableHeight = m_lastMeasureAvailableSize.Height;

      if( pageInfo == TableViewPage.Empty )
      {
        desiredHeight = 0d;
      }
      else if( pageInfo.InnerPage.Length < this.ScrollInfo.ExtentHeight )
      {
        if( double.IsPositiveInfinity( availableHeight ) )
        {
          desiredHeight = pageInfo.InnerPage.Size;
        }
        else
        {
          desiredHeight = availableHeight;
        }
      }
      else
      {
        double pageHeight = pageInfo.OuterPage.Size;

        desiredHeight = Math.Min( availableHeight, pageHeight );
      }

      return new Size( this.ScrollInfo.ViewportWidth, desiredHeight );
    }

    /// <summary>
    /// Rows, and header or footer items whose visual root type derives from Row, get the
    /// star-sizing measurement in MeasureContainer.
    /// </summary>
    private bool ContainerIsRow( UIElement container )
    {
      if( container is Row )
        return true;

      HeaderFooterItem headerFooterContainer = container as HeaderFooterItem;

      return ( ( headerFooterContainer != null ) && typeof( Row ).IsAssignableFrom( headerFooterContainer.VisualRootElementType ) );
    }

    /// <summary>
    /// All width caches key on this name, so every detail context that shares a relation name also
    /// shares one cached width.
    /// </summary>
    private string GetDataGridContextName( UIElement container, DataGridContext dataGridContext )
    {
      if( dataGridContext.SourceDetailConfiguration == null )
        return String.Empty;

      return dataGridContext.SourceDetailConfiguration.RelationName;
    }

    #endregion Container's preparation methods (MeasureContainer, ArrangeContainer, ArrangeContainerOutOfView)

    #region Visual Element Generation methods (Generate..., Recycle...)

    /// <summary>
    /// Skips work when there is no generator, or when the measure is not forced, a page exists, it
    /// starts at the same index and the height differs by less than one pixel. Otherwise tracked
    /// containers are split: non-recyclable ones are set aside, still-realized ones are offered for
    /// reuse, and unrealized ones are recycled at once. After generation, unused old containers are
    /// recycled, non-recyclable ones stay tracked, and any pending print-page callback is queued.
    /// </summary>
    private TableViewPage GeneratePage( int startAt, double availableHeight, bool forceMeasure )
    {
      ICustomItemContainerGenerator generator = this.CustomItemContainerGenerator;
      if( generator == null )
        return m_lastGeneratedPage;

      // Example: the last page started at 12 with a viewport height of 800; a request for 12 at
      // 800.4 reuses it, while 801 or a start of 13 regenerates.
      bool generate = forceMeasure
                   || m_lastGeneratedPage == TableViewPage.Empty
                   || m_lastGeneratedPage.InnerPage.Start != startAt
                   || Math.Abs( m_lastGeneratedPage.ViewportHeight - availableHeight ) >= 1;

      if( !generate )
        return m_lastGeneratedPage;

      generator.IsRecyclingEnabled = true;

      int itemCount = generator.ItemCount;
      HashSet<UIElement> removedContainers = new HashSet<UIElement>();
      ContainerInfoCollection oldLayoutedContainers = new ContainerInfoCollection();

      foreach( ContainerInfo containerInfo in m_layoutedContainers )
      {
        UIElement element = containerInfo.Container;
        int realizedIndex = generator.GetRealizedIndexForContainer( element );

        if( !this.CanRecycleContainer( element ) )
        {
          removedContainers.Add( element );
          oldLayoutedContainers.Add( new ContainerInfo( element, realizedIndex, containerInfo.RelatedTo ) );
          continue;
        }

        if( realizedIndex >= 0 )
        {
          oldLayoutedContainers.Add( new ContainerInfo( element, realizedIndex, containerInfo.RelatedTo ) );
          continue;
        }

        this.RecycleContainer( generator, element, realizedIndex );
      }

      // The field is cleared only after the loop above has finished enumerating it; from here, the
      // previous entries survive only in oldLayoutedContainers.
      ContainerInfoCollection layoutedContainers = m_layoutedContainers;

      layoutedContainers.Clear();

      TableViewPage layoutedPageInfo = TableViewPage.Empty;
      if( itemCount > 0 )
      {
        layoutedPageInfo = this.GenerateContainers( generator, startAt, itemCount, availableHeight, forceMeasure, oldLayoutedContainers, layoutedContainers );

        // These containers cannot be "virtualized".
        foreach( var item in removedContainers )
        {
          // A non-recyclable container not reused by the new page is moved back into the tracked
          // list, so it is not recycled below and ArrangeOverride collapses it out of view
          // instead.
          ContainerInfo containerInfo = null;
          if( oldLayoutedContainers.TryGetValue( item, out containerInfo ) )
          {
            oldLayoutedContainers.Remove( containerInfo );
            ContainerInfo newContainerInfo = null;
            if( !layoutedContainers.TryGetValue( item, out newContainerInfo ) )
              layoutedContainers.Add( containerInfo );
          }
        }
      }

      // Anything not reused by the new page is cleared and removed from the generator at its
      // realized index; when the item count is zero this includes the non-recyclable containers,
      // because the loop above is skipped.
      foreach( var item in oldLayoutedContainers )
      {
        this.RecycleContainer( generator, item.Container, item.Index );
      }

      this.CleanRecyclingCandidates();

      m_lastGeneratedPage = layoutedPageInfo;
      // Fires the exit action UpdatePage registered, which ends its dispatcher wait once a new
      // page exists.
      this.InvalidatePrintPage();

      return layoutedPageInfo;
    }

    /// <summary>
    /// Walks forward from startIndex, subtracting each container's height from the remaining
    /// height; an item becomes the page's last item while the remainder stays non-negative, and the
    /// first container always counts even if taller than the page. The walk stops after the item
    /// that brings the remainder to zero or below. Example: 100 available with heights 40, 40, 30
    /// for items 5, 6, 7 leaves 60, 20, -10, giving items 5 to 6 and length 80; item 7 is generated
    /// but not on the page.
    /// </summary>
    private TableViewPage GenerateContainers( ICustomItemContainerGenerator generator, int startIndex, int itemCount, double availableHeight, bool forceMeasure, ContainerInfoCollection oldLayoutedContainers, ContainerInfoCollection newLayoutedContainers )
    {
      if( startIndex < 0 || startIndex >= itemCount )
        return TableViewPage.Empty;

      int newLastRealizedIndex = startIndex;
      double newPageLength = 0;
      double remainingHeight = availableHeight;

      for( int index = startIndex; index < itemCount; index++ )
      {
        bool firstElement = ( index == startIndex );

        foreach( ContainerInfo containerInfo in this.GenerateContainers( generator, index, forceMeasure, oldLayoutedContainers, newLayoutedContainers ) )
        {
          UIElement container = containerInfo.Container;
          double containerHeight = container.DesiredSize.Height;

          remainingHeight -= containerHeight;
          if( ( remainingHeight >= 0 ) || firstElement )
          {
            firstElement = false;
            newLastRealizedIndex = index;
            newPageLength += containerHeight;
          }
        }

        if( remainingHeight <= 0 )
          break;
      }

      TableViewFullPageInfo page = new TableViewFullPageInfo( startIndex, newLastRealizedIndex, newPageLength );
      return new TableViewPage( page, page, availableHeight );
    }

    /// <summary>
    /// Generates the container for one item and moves it from the old tracking list to the new one;
    /// if it is already tracked in this pass, nothing is returned and no sticky headers are
    /// generated. Sticky headers for the item are then tracked with RelatedTo set to the item index
    /// and sorted with it by ascending Index, so the caller counts their heights in index order.
    /// </summary>
    private IEnumerable<ContainerInfo> GenerateContainers( ICustomItemContainerGenerator generator, int realizedIndex, bool forceMeasure, ContainerInfoCollection oldLayoutedContainers, ContainerInfoCollection newLayoutedContainers )
    {
      List<ContainerInfo> containers = new List<ContainerInfo>();
      GeneratorPosition genPos = generator.GeneratorPositionFromIndex( realizedIndex );

      using( generator.StartAt( genPos, GeneratorDirection.Forward, true ) )
      {
        UIElement element = this.GenerateContainer( generator, realizedIndex, forceMeasure );
        if( element != null )
        {
          ContainerInfo containerInfo = null;
          if( oldLayoutedContainers.TryGetValue( element, out containerInfo ) )
            oldLayoutedContainers.Remove( containerInfo );

          ContainerInfo newContainerInfo = null;
          if( !newLayoutedContainers.TryGetValue( element, out newContainerInfo ) )
          {
            newContainerInfo = new ContainerInfo( element, realizedIndex );
            containers.Add( newContainerInfo );
            newLayoutedContainers.Add( newContainerInfo );
          }
        }
      }

      if( containers.Count > 0 )
      {
        CustomItemContainerGenerator customGenerator = generator as CustomItemContainerGenerator;
        if( customGenerator != null )
        {
          List<StickyContainerGenerated> stickyHeaders = customGenerator.GenerateStickyHeaders( containers[ 0 ].Container, true, false, false );

          foreach( StickyContainerGenerated item in stickyHeaders )
          {
            UIElement stickyContainer = item.StickyContainer as UIElement;
            if( stickyContainer != null )
            {
              ContainerInfo containerInfo = null;
              if( oldLayoutedContainers.TryGetValue( stickyContainer, out containerInfo ) )
                oldLayoutedContainers.Remove( containerInfo );

              ContainerInfo newContainerInfo = null;
              if( !newLayoutedContainers.TryGetValue( stickyContainer, out newContainerInfo ) )
              {
                newContainerInfo = new ContainerInfo( stickyContainer, item.Index, realizedIndex );
                containers.Add( newContainerInfo );
                    newLayoutedContainers.Add( newContainerInfo );
              }
            }
          }
        }

        if( containers.Count > 1 )
          containers.Sort( new ContainerInfoComparer() );
      }

      return containers;
    }

    /// <summary>
    /// By default the container is collapsed; with clearContainer false it is only flagged as a
    /// recycling candidate. It is then removed from the generator when its realized index is
    /// non-negative, and any exception from that removal is swallowed so the calling loop carries
    /// on.
    /// </summary>
    private void RecycleContainer( ICustomItemContainerGenerator generator, UIElement element, int realizedIndex, bool clearContainer = true )
    {
      if( !clearContainer )
      {
        IDataGridItemContainer dataGridItemContainer = element as IDataGridItemContainer;
        if( dataGridItemContainer != null )
          dataGridItemContainer.IsRecyclingCandidate = true;
      }
      else
      {
        ClearContainer( element );
      }

      if( ( generator != null ) && ( realizedIndex >= 0 ) )
      {
        try
        {
          GeneratorPosition pos = generator.GeneratorPositionFromIndex( realizedIndex );
          generator.Remove( pos, 1 );
        }
        catch
        {
        }
      }
    }

    /// <summary>
    /// Runs at the end of each generation pass, after every container not reused has been recycled.
    /// </summary>
    private void CleanRecyclingCandidates()
    {
      ( ( CustomItemContainerGenerator )this.CustomItemContainerGenerator ).CleanRecyclingCandidates();
    }

    /// <summary>
    /// Called inside the StartAt block opened by the caller. New containers are added to Children
    /// if missing, prepared and measured; reused ones are re-measured only when forced, so
    /// scroll-driven regeneration keeps their earlier desired size.
    /// </summary>
    private UIElement GenerateContainer( ICustomItemContainerGenerator generator, int index, bool forceMeasure )
    {
      bool isNewlyRealized;
      UIElement container = ( UIElement )generator.GenerateNext( out isNewlyRealized );
      if( container == null )
        return null;

      if( isNewlyRealized )
      {
        IList<UIElement> children = this.Children;
        if( !children.Contains( container ) )
          children.Add( container );

        this.PrepareContainer( container );
        this.MeasureContainer( container );
      }
      else if( forceMeasure )
      {
        this.MeasureContainer( container );
      }

      return container;
    }

    /// <summary>
    /// Clearing the local Visibility undoes the Collapsed value set by ClearContainer, so a
    /// recycled container shows again; grid preparation happens only for a non-empty data item with
    /// non-null Data.
    /// </summary>
    private void PrepareContainer( UIElement container )
    {
      container.ClearValue( UIElement.VisibilityProperty );

      DataItemDataProviderBase itemProvider = Xceed.Wpf.DataGrid.CustomItemContainerGenerator.GetDataItemProperty( container );
      if( ( itemProvider == null ) || ( itemProvider.IsEmpty ) )
        return;

      object item = itemProvider.Data;
      if( item == null )
        return;

      base.ParentDataGridControl.PrepareItemContainer( container, item );
    }

    /// <summary>
    /// Hides rather than detaches; PrepareContainer clears this value when the container is used
    /// again.
    /// </summary>
    private void ClearContainer( UIElement container )
    {
      container.Visibility = Visibility.Collapsed;
    }

    #endregion Visual Element Generation methods (Generate..., Recycle...)

    #endregion Page and generation methods

    /// <summary>
    /// Scroll-driven regeneration: it reuses the last measured size without forcing measurement,
    /// escalates to a full measure when the desired size changes, and otherwise only re-arranges.
    /// Without a root context, only automation peers are updated.
    /// </summary>
    private void GeneratePageAndUpdateIScrollInfoValues()
    {
      if( this.CachedRootDataGridContext != null )
      {
        TableViewPage layoutedPage = this.GeneratePageAndUpdateIScrollInfoValues( m_lastMeasureAvailableSize, false );
        Size desiredSize = this.GetNewDesiredSize( layoutedPage );

        if( desiredSize != this.DesiredSize )
        {
          this.InvalidateMeasure();
          return;
        }

        this.InvalidateArrange();
      }
      else
      {
        this.InvalidateDescendantAutomationPeers();
      }
    }

    /// <summary>
    /// Clamps the vertical offset to 0 through ItemCount minus 1 and truncates it to a start index,
    /// so 57.3 with 50 items becomes 49 and 12.7 becomes 12. A pending bring-into-view index
    /// replaces it, and one past the last item yields an empty page. Extent width is the larger of
    /// the widest cached container and the synchronized width; with 900 cached, 700 synchronized
    /// and 600 available, the extent is 900 and the viewport 600.
    /// </summary>
    private TableViewPage GeneratePageAndUpdateIScrollInfoValues( Size availableSize, bool forceMeasure )
    {
      IScrollInfo scrollInfo = this.ScrollInfo;
      double extent = Math.Max( 0, scrollInfo.ExtentHeight - 1 );
      double verticalOffset = Math.Max( Math.Min( m_verticalOffset, extent ), 0 );

      if( verticalOffset != m_verticalOffset )
        this.SetVerticalOffsetCore( verticalOffset );

      int startIndex = ( int )m_verticalOffset;

      TableViewPage retVal = TableViewPage.Empty;

      if( m_indexToBringIntoView < 0 )
      {
        retVal = this.GeneratePage( startIndex, availableSize.Height, forceMeasure );
      }
      else if( m_indexToBringIntoView <= ( int )extent )
      {
        retVal = this.GeneratePage( m_indexToBringIntoView, availableSize.Height, forceMeasure );
      }

      m_extentWidth = Math.Max( this.GetMaxDesiredWidth(), this.GetSynchronizedExtentWidth() );

      m_viewportWidth = double.IsInfinity( availableSize.Width ) ? m_extentWidth : Math.Min( m_extentWidth, availableSize.Width );

      // Snaps the offset to the page start, dropping any fractional part left by scrolling.
      if( retVal != TableViewPage.Empty )
        this.SetVerticalOffsetCore( retVal.InnerPage.Start );

      this.InvalidateScrollInfo();
      this.InvalidateDescendantAutomationPeers();

      return retVal;
    }

    private void ScrollByHorizontalOffset( double offset )
    {
      this.ScrollToHorizontalOffset( this.ScrollInfo.HorizontalOffset + offset );
    }

    /// <summary>
    /// Clamped between 0 and the full extent width rather than extent minus viewport; only arrange
    /// is invalidated, because a horizontal move never changes which items are on the page.
    /// </summary>
    private void ScrollToHorizontalOffset( double offset )
    {
      IScrollInfo scrollInfo = this.ScrollInfo;
      double extent = Math.Max( scrollInfo.ExtentWidth, 0 );
      offset = Math.Max( offset, 0 );
      offset = Math.Min( offset, extent );

      if( scrollInfo.HorizontalOffset == offset )
        return;

      m_horizontalOffset = offset;
      this.InvalidateArrange();

      this.InvalidateScrollInfo();
    }

    private void ScrollByVerticalOffset( double offset )
    {
      this.ScrollToVerticalOffset( this.ScrollInfo.VerticalOffset + offset );
    }

    /// <summary>
    /// Works in item units, clamped between 0 and ItemCount minus 1, and regenerates the page
    /// because the start item changes.
    /// </summary>
    private void ScrollToVerticalOffset( double offset )
    {
      IScrollInfo scrollInfo = this.ScrollInfo;
      double extent = Math.Max( scrollInfo.ExtentHeight - 1, 0 );
      offset = Math.Max( offset, 0 );
      offset = Math.Min( offset, extent );

      if( scrollInfo.VerticalOffset == offset )
        return;

      this.SetVerticalOffsetCore( offset );
      this.GeneratePageAndUpdateIScrollInfoValues();
    }

    private void SetVerticalOffsetCore( double offset )
    {
      m_verticalOffset = offset;
    }

    /// <summary>
    /// The exchange takes and clears the pending action in one step, so each registered action is
    /// queued at most once; Loaded priority lets it run after pending layout and render work.
    /// </summary>
    private void InvalidatePrintPage()
    {
      Action invalidatePrintPage = Interlocked.Exchange( ref m_invalidatePrintPage, null );
      if( invalidatePrintPage == null )
        return;

      this.Dispatcher.BeginInvoke( invalidatePrintPage, DispatcherPriority.Loaded );
    }
    #endregion Private and protected methods

    #region IScrollInfo members

    bool IScrollInfo.CanHorizontallyScroll
    {
      get;
      set;
    }

    bool IScrollInfo.CanVerticallyScroll
    {
      get;
      set;
    }

    /// <summary>
    /// In items, not pixels; zero while there is no root context.
    /// </summary>
    double IScrollInfo.ExtentHeight
    {
      get
      {
        return ( this.CachedRootDataGridContext != null ) ? this.CustomItemContainerGenerator.ItemCount : 0;
      }
    }

    double IScrollInfo.ExtentWidth
    {
      get
      {
        return m_extentWidth;
      }
    }

    double IScrollInfo.HorizontalOffset
    {
      get
      {
        return m_horizontalOffset;
      }
    }

    void IScrollInfo.SetHorizontalOffset( double offset )
    {
      if( offset == m_horizontalOffset )
        return;

      this.ScrollToHorizontalOffset( offset );
    }

    ScrollViewer IScrollInfo.ScrollOwner
    {
      get
      {
        return m_scrollOwner;
      }
      set
      {
        m_scrollOwner = value;
      }
    }

    double IScrollInfo.VerticalOffset
    {
      get
      {
        return m_verticalOffset;
      }
    }

    void IScrollInfo.SetVerticalOffset( double offset )
    {
      if( offset == m_verticalOffset )
        return;

      this.ScrollToVerticalOffset( offset );
    }

    /// <summary>
    /// In items: the page Length, minus one when the page Size exceeds the height it was generated
    /// for, and never below 1. Example: Length 10 with Size 820 for an 800 viewport gives 9.
    /// </summary>
    double IScrollInfo.ViewportHeight
    {
      get
      {
        if( m_lastGeneratedPage == TableViewPage.Empty )
          return 0d;

        TableViewPageInfo page = m_lastGeneratedPage.InnerPage;
        double viewportHeight = m_lastGeneratedPage.ViewportHeight;

        if( page.Size > viewportHeight )
          return Math.Max( 1, page.Length - 1 );

        return Math.Max( 1, page.Length );
      }
    }

    double IScrollInfo.ViewportWidth
    {
      get
      {
        return m_viewportWidth;
      }
    }

    /// <summary>
    /// Vertical line steps move one item; horizontal steps move PixelScrollingCount pixels.
    /// </summary>
    void IScrollInfo.LineDown()
    {
      this.ScrollByVerticalOffset( 1 );
    }

    void IScrollInfo.LineLeft()
    {
      this.ScrollByHorizontalOffset( ScrollViewerHelper.PixelScrollingCount * -1 );
    }

    void IScrollInfo.LineRight()
    {
      this.ScrollByHorizontalOffset( ScrollViewerHelper.PixelScrollingCount );
    }

    void IScrollInfo.LineUp()
    {
      this.ScrollByVerticalOffset( -1 );
    }

    /// <summary>
    /// The wheel moves WheelScrollLines items vertically, or that many times PixelScrollingCount
    /// pixels horizontally.
    /// </summary>
    void IScrollInfo.MouseWheelDown()
    {
      this.ScrollByVerticalOffset( SystemParameters.WheelScrollLines );
    }

    void IScrollInfo.MouseWheelLeft()
    {
      this.ScrollByHorizontalOffset( SystemParameters.WheelScrollLines * ScrollViewerHelper.PixelScrollingCount * -1 );
    }

    void IScrollInfo.MouseWheelRight()
    {
      this.ScrollByHorizontalOffset( SystemParameters.WheelScrollLines * ScrollViewerHelper.PixelScrollingCount );
    }

    void IScrollInfo.MouseWheelUp()
    {
      this.ScrollByVerticalOffset( SystemParameters.WheelScrollLines * -1 );
    }

    /// <summary>
    /// Starts the next page just after the last item: a page of 20 to 34 moves the offset to 35;
    /// regeneration clamps an offset past the last item to the last item.
    /// </summary>
    void IScrollInfo.PageDown()
    {
      if( m_lastGeneratedPage == TableViewPage.Empty )
        return;

      this.SetVerticalOffsetCore( m_lastGeneratedPage.InnerPage.End + 1 );
      this.GeneratePageAndUpdateIScrollInfoValues();
    }

    /// <summary>
    /// Moves left by a whole viewport width in pixels, clamped at zero.
    /// </summary>
    void IScrollInfo.PageLeft()
    {
      this.ScrollByHorizontalOffset( this.ScrollInfo.ViewportWidth * -1 );
    }

    /// <summary>
    /// Each printable element proposes how far right the next page may start without splitting a
    /// column. The smallest proposal per detail context is kept, and then the largest across all
    /// contexts becomes the new offset.
    /// </summary>
    void IScrollInfo.PageRight()
    {
      IScrollInfo scrollInfo = this.ScrollInfo;
      Dictionary<string, double> maxHorizontalOffsets = new Dictionary<string, double>();
      // Fallback offset used when no printable element proposes one, or when the largest proposal
      // is infinite.
      double maxWidth = scrollInfo.HorizontalOffset + scrollInfo.ViewportWidth;

      foreach( IPrintInfo info in this.GetPrintElements() )
      {
        double newMaxWidth = info.GetPageRightOffset( scrollInfo.HorizontalOffset, scrollInfo.ViewportWidth );
        DataGridContext infoContext = DataGridControl.GetDataGridContext( ( DependencyObject )info );
        string infoContextName = ( ( infoContext.SourceDetailConfiguration == null ) ? String.Empty : infoContext.SourceDetailConfiguration.RelationName );
        double oldMaxWidth;

        if( !maxHorizontalOffsets.TryGetValue( infoContextName, out oldMaxWidth ) )
        {
          maxHorizontalOffsets.Add( infoContextName, newMaxWidth );
          continue;
        }

        if( newMaxWidth != oldMaxWidth )
          maxHorizontalOffsets[ infoContextName ] = Math.Min( oldMaxWidth, newMaxWidth );
      }

      // Example: master proposals 600 and 580 leave 580, and a detail relation proposing 640 keeps
      // 640, so the new offset is 640.
      double newHorizontalOffset = ( maxHorizontalOffsets.Count > 0 ) ? maxHorizontalOffsets.Values.Max() : maxWidth;

      if( double.IsPositiveInfinity( newHorizontalOffset ) )
        newHorizontalOffset = maxWidth;

      foreach( IPrintInfo info in this.GetPrintElements() )
      {
        DependencyObject infoElement = ( DependencyObject )info;
        DataGridContext context = DataGridControl.GetDataGridContext( infoElement );
        string contextName = ( ( context.SourceDetailConfiguration == null ) ? String.Empty : context.SourceDetailConfiguration.RelationName );
        double maxOffsetForContext;

        if( maxHorizontalOffsets.TryGetValue( contextName, out maxOffsetForContext ) )
        {
          // Adds the gap between the new offset and this context's own proposal: with 640 chosen,
          // a context that proposed 580 gains 60 of compensation and one that proposed 640 gains
          // none. The value is set on both the element and its context.
          double currentCompensationOffset = TableView.GetCompensationOffset( infoElement );
          double newCompensationOffset = currentCompensationOffset + ( ( newHorizontalOffset - Math.Min( maxOffsetForContext, newHorizontalOffset ) ) );

          TableView.SetCompensationOffset( infoElement, newCompensationOffset );
          TableView.SetCompensationOffset( DataGridControl.GetDataGridContext( infoElement ), newCompensationOffset );
        }
      }

      this.ScrollToHorizontalOffset( newHorizontalOffset );
    }

    /// <summary>
    /// Moves back by ViewportHeight items, floored at zero: an offset of 35 with a viewport of 15
    /// goes to 20.
    /// </summary>
    void IScrollInfo.PageUp()
    {
      if( m_lastGeneratedPage == TableViewPage.Empty )
        return;

      IScrollInfo scrollInfo = this.ScrollInfo;
      double verticalOffset = Math.Max( 0, scrollInfo.VerticalOffset - scrollInfo.ViewportHeight );

      this.SetVerticalOffsetCore( verticalOffset );
      this.GeneratePageAndUpdateIScrollInfoValues();
    }

    /// <summary>
    /// When the target rectangle lies above or below this panel's rendered height, the container's
    /// realized index is brought into view. Horizontally it scrolls so the left edge shows, or so
    /// the right edge shows without hiding the left: offset 0, viewport 600 and a rectangle
    /// spanning 550 to 700 scroll to min(550, 100) = 100. The returned rectangle is in the
    /// container's coordinates.
    /// </summary>
    Rect IScrollInfo.MakeVisible( Visual visual, Rect rectangle )
    {
      UIElement container = DataGridItemsHost.GetItemsHostContainerFromElement( this, visual );

      if( container != null )
      {
        Rect visualRect = visual.TransformToAncestor( this ).TransformBounds( rectangle );
        rectangle = visual.TransformToAncestor( container ).TransformBounds( rectangle );

        if( ( visualRect.Bottom > this.RenderSize.Height ) || ( visualRect.Top < 0 ) )
        {
          ICustomItemContainerGenerator generator = this.CustomItemContainerGenerator;
          if( generator != null )
          {
            int realizedIndex = generator.GetRealizedIndexForContainer( container );

            if( realizedIndex >= 0 )
            {
              ( ( ICustomVirtualizingPanel )this ).BringIntoView( realizedIndex );
            }
          }
        }
      }

      IScrollInfo scrollInfo = this.ScrollInfo;

      if( rectangle.Left < scrollInfo.HorizontalOffset )
      {
        this.ScrollToHorizontalOffset( rectangle.Left );
      }
      else if( rectangle.Right > ( scrollInfo.HorizontalOffset + scrollInfo.ViewportWidth ) )
      {
        this.ScrollToHorizontalOffset( Math.Min( rectangle.Left, rectangle.Right - scrollInfo.ViewportWidth ) );
      }

      return rectangle;
    }

    #endregion IScrollInfo members

    #region IDeferableScrollInfoRefresh members

    IDisposable IDeferableScrollInfoRefresh.DeferScrollInfoRefresh( Orientation orientation )
    {
      return null;
    }

    #endregion IDeferableScrollInfoRefresh members

    #region IAutoScrollerProvider members

    /// <summary>
    /// Gives the ScrollViewer an auto scroller bound to this host.
    /// </summary>
    AutoScroller IAutoScrollerProvider.CreateAutoScroller( ScrollViewer scrollViewer )
    {
      return new PrintTableViewAutoScroller( scrollViewer, this );
    }

    #endregion

    #region IPrintPageInit members

    /// <summary>
    /// Each printable container hides the parts outside the current horizontal window, from the
    /// offset to the offset plus the viewport width; RestorePage undoes this after the page is
    /// printed.
    /// </summary>
    void IPrintPageInit.PreparePage()
    {
      IScrollInfo scrollInfo = this.ScrollInfo;
      double horizontalOffset = scrollInfo.HorizontalOffset;
      double viewportWidth = scrollInfo.ViewportWidth;

      foreach( IPrintInfo info in this.GetPrintElements() )
      {
        info.UpdateElementVisibility( horizontalOffset, viewportWidth );
      }
    }

    void IPrintPageInit.RestorePage()
    {
      foreach( IPrintInfo info in this.GetPrintElements() )
      {
        info.RestoreElementVisibility();
      }
    }

    /// <summary>
    /// Returns as soon as no realized item is an EmptyDataItem placeholder. Otherwise it registers
    /// an exit action and pumps the dispatcher with the grid's async retrieval timeout;
    /// InvalidatePrintPage fires that action after the next page generation. When DoEvents returns
    /// false the wait ends with a TimeoutException.
    /// </summary>
    void IPrintPageInit.UpdatePage()
    {
      CustomItemContainerGenerator generator = this.CustomItemContainerGenerator as CustomItemContainerGenerator;
      if( generator == null )
        return;

      DataGridControl dataGridControl = this.ParentDataGridControl;
      if( dataGridControl == null )
        return;

      TimeSpan timeout = dataGridControl.AsyncDataRetrievalTimeout;

      do
      {
        if( !generator.RealizedItems.Any( item => item is EmptyDataItem ) )
          return;

        // A new action is registered only when none is pending; InvalidatePrintPage clears the
        // field when it consumes one, so a new one is registered on the next pass.
        if( m_invalidatePrintPage == null )
          m_invalidatePrintPage = DispatcherHelper.RegisterExitAction();
      }
      while( DispatcherHelper.DoEvents( m_invalidatePrintPage, timeout ) );

      throw new TimeoutException( "Failed to update the page in the allotted time." );
    }

    #endregion IPrintPageInit members

    /// <summary>
    /// Lazy, and it re-reads the tracked containers on each enumeration; PageRight enumerates it
    /// twice.
    /// </summary>
    private IEnumerable<IPrintInfo> GetPrintElements()
    {
      foreach( UIElement container in this.GetLayoutedContainers() )
      {
        IPrintInfo info = container as IPrintInfo;
        if( info != null )
          yield return info;
      }
    }

    #region Private Types

    /// <summary>
    /// Immutable pairing of a container with its generator index; RelatedTo holds the item index a
    /// sticky header was generated for, and -1 for ordinary containers.
    /// </summary>
    private sealed class ContainerInfo
    {
      internal ContainerInfo( UIElement container, int index )
        : this( container, index, -1 )
      {
      }

      internal ContainerInfo( UIElement container, int index, int relatedTo )
      {
        if( container == null )
          throw new ArgumentNullException( "container" );

        m_container = container;
        m_index = index;
        m_relatedTo = relatedTo;
      }

      internal UIElement Container
      {
        get
        {
          return m_container;
        }
      }

      internal int Index
      {
        get
        {
          return m_index;
        }
      }

      internal int RelatedTo
      {
        get
        {
          return m_relatedTo;
        }
      }

      private readonly UIElement m_container;
      private readonly int m_index;
      private readonly int m_relatedTo;
    }

    /// <summary>
    /// Keyed by container, so each container has at most one entry; Add throws on a duplicate
    /// container, which is why callers check TryGetValue first. Contains and Remove match only the
    /// exact stored instance, not another entry for the same container.
    /// </summary>
    private sealed class ContainerInfoCollection : ICollection<ContainerInfo>
    {
      public ContainerInfoCollection()
      {
      }

      public int Count
      {
        get
        {
          return m_collection.Count;
        }
      }

      bool ICollection<ContainerInfo>.IsReadOnly
      {
        get
        {
          return false;
        }
      }

      public bool Contains(ContainerInfo item)
      {
        if (item == null)
          throw new ArgumentNullException("item");

        ContainerInfo found = null;
        return m_collection.TryGetValue(item.Container, out found)
            && item == found;
      }

      public void Add(ContainerInfo item)
      {
        if (item == null)
          throw new ArgumentNullException("item");

        m_collection.Add( item.Container, item );
      }

      public void Clear()
      {
        m_collection.Clear();
      }

      public bool Remove(ContainerInfo item)
      {
        if (item == null)
          throw new ArgumentNullException("item");

        ContainerInfo found = null;
        if (!m_collection.TryGetValue(item.Container, out found)
         || item != found)
          return false;

        m_collection.Remove(item.Container);
        return true;
      }

      public bool TryGetValue( UIElement container, out ContainerInfo containerInfo )
      {
        if( container == null )
        {
          containerInfo = null;
          return false;
        }

        return m_collection.TryGetValue( container, out containerInfo );
      }

      public void CopyTo(ContainerInfo[] array, int index)
      {
        m_collection.Values.CopyTo(array, index);
      }

      public IEnumerator<ContainerInfo> GetEnumerator()
      {
        return m_collection.Values.GetEnumerator();
      }

      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
      {
        return this.GetEnumerator();
      }

      private readonly Dictionary<UIElement, ContainerInfo> m_collection = new Dictionary<UIElement, ContainerInfo>();
    }

    /// <summary>
    /// Orders entries by ascending Index.
    /// </summary>
    private sealed class ContainerInfoComparer : System.Collections.Generic.IComparer<ContainerInfo>
    {
      public int Compare( ContainerInfo x, ContainerInfo y )
      {
        return x.Index - y.Index;
      }
    }

    #endregion Private Types

    #region Private members

    /// <summary>
    /// Containers produced by the last generation pass, plus non-recyclable ones carried over.
    /// </summary>
    private readonly ContainerInfoCollection m_layoutedContainers = new ContainerInfoCollection();
    /// <summary>
    /// Set by GeneratePage and read by measure, arrange and scrolling; the laid-out copy below is
    /// updated only by ArrangeOverride.
    /// </summary>
    private TableViewPage m_lastGeneratedPage = TableViewPage.Empty;
    private TableViewPage m_lastLayoutedPage = TableViewPage.Empty;

    /// <summary>
    /// Widest unbounded-measure width per relation name, with the empty name for the master
    /// context; rebuilt on each MeasureOverride.
    /// </summary>
    private readonly Dictionary<string, double> m_cachedContainerDesiredWidth = new Dictionary<string, double>();
    /// <summary>
    /// Widest RealDesiredSize width of header and footer decorators per relation name; used when
    /// the main cached width is zero.
    /// </summary>
    private readonly Dictionary<string, double> m_cachedContainerRealDesiredWidth = new Dictionary<string, double>();
    /// <summary>
    /// Relation names whose star-sized columns were resolved during the current measure pass.
    /// </summary>
    private readonly HashSet<string> m_autoWidthCalculatedDataGridContextList = new HashSet<string>();

    private ScrollViewer m_scrollOwner;
    /// <summary>
    /// Pixels, clamped between 0 and the extent width.
    /// </summary>
    private double m_horizontalOffset;
    /// <summary>
    /// Item index units; it may hold a fraction until the next page generation snaps it to the page
    /// start.
    /// </summary>
    private double m_verticalOffset;

    private double m_viewportWidth;
    private double m_extentWidth;

    /// <summary>
    /// -1 means no pending request; otherwise the item index the next measure starts the page at.
    /// </summary>
    private int m_indexToBringIntoView = -1;
    private Size m_lastMeasureAvailableSize;
    /// <summary>
    /// Exit action registered by UpdatePage and consumed once by InvalidatePrintPage.
    /// </summary>
    private Action m_invalidatePrintPage;

    #endregion Private members
  }
}
