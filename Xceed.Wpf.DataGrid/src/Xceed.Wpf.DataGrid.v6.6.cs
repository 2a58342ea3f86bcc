/*
 * Provides two ways to host column filtering for the data grid: a tool window and a toggle button
 * that drops down a popup. ColumnFilterControlWindow is built from a read-only
 * ColumnFilterControlWindowConfiguration carrying the grid context, the filter context, starting
 * size bounds and a placement rectangle. It sizes itself to its content within those bounds, then
 * on its first Loaded moves into the placement area and drops the bounds.
 * ColumnFilterControlToggleButton, when checked, either opens the expression editor through
 * ColumnFilterControl or shows a popup holding a ColumnFilterControl. It listens weakly to its
 * filter context's property changes to keep its read-only HasFilter and CanFilter values current.
 */
namespace Xceed.Wpf.DataGrid
{
  internal class ColumnFilterControlWindow : System.Windows.Window
  {
    /// <summary>
    /// Overrides metadata so every instance defaults to a resize grip, no taskbar entry and
    /// tool-window chrome, and registers the bubbling Closed event the window listens for.
    /// </summary>
    static ColumnFilterControlWindow()
    {
      // Because the event bubbles, a Closed raised by any element inside the window reaches the
      // handler added in the constructor and closes the window.
      Xceed.Wpf.DataGrid.ColumnFilterControlWindow.ClosedEvent = System.Windows.EventManager.RegisterRoutedEvent("Closed", System.Windows.RoutingStrategy.Bubble, typeof(System.Windows.RoutedEventHandler), typeof(Xceed.Wpf.DataGrid.ColumnFilterControlWindow) );
      System.Windows.Window.ResizeModeProperty.OverrideMetadata( typeof(Xceed.Wpf.DataGrid.ColumnFilterControlWindow), new System.Windows.FrameworkPropertyMetadata( System.Windows.ResizeMode.CanResizeWithGrip ) );
      System.Windows.Window.ShowInTaskbarProperty.OverrideMetadata( typeof(Xceed.Wpf.DataGrid.ColumnFilterControlWindow), new System.Windows.FrameworkPropertyMetadata( false ) );
      System.Windows.Window.WindowStyleProperty.OverrideMetadata( typeof(Xceed.Wpf.DataGrid.ColumnFilterControlWindow), new System.Windows.FrameworkPropertyMetadata( System.Windows.WindowStyle.ToolWindow ) );
    }
    /// <summary>
    /// Throws on a null configuration; the configuration's own constructor rejects a null grid
    /// context, so the DataGridControl lookup below can dereference it.
    /// </summary>
    internal ColumnFilterControlWindow( ColumnFilterControlWindowConfiguration configuration )
    {
      if( configuration == null )
        throw new System.ArgumentNullException( "configuration" );

      this.m_configuration = configuration;

      // A Window has no visual parent in the grid, so the grid control, grid context and filter
      // context are set on it directly.
      this.SetValue( Xceed.Wpf.DataGrid.DataGridControl.ParentDataGridControlPropertyKey, configuration.DataGridContext.DataGridControl );

      Xceed.Wpf.DataGrid.DataGridControl.SetDataGridContext( this, configuration.DataGridContext );
      this.SetValue( Xceed.Wpf.DataGrid.ColumnFilterControl.ColumnFilterContextProperty, configuration.FilterContext );

      // These bounds and SizeToContent only shape the first layout and are cleared in OnLoaded.
      // For example, with StartMinSize 200x100 and StartMaxSize 400x300, content wanting 500 wide
      // opens 400 wide.
      this.MinWidth = configuration.StartMinSize.Width;
      this.MaxWidth = configuration.StartMaxSize.Width;
      this.MinHeight = configuration.StartMinSize.Height;
      this.MaxHeight = configuration.StartMaxSize.Height;
      this.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;

      this.Loaded += new System.Windows.RoutedEventHandler( this.OnLoaded );

      this.AddHandler( Xceed.Wpf.DataGrid.ColumnFilterControlWindow.ClosedEvent, new System.Windows.RoutedEventHandler( this.OnFilterEditorClosed ) );

      // Lets ApplicationCommands.Close, executed from inside the window, close it.
      this.CommandBindings.Add( new System.Windows.Input.CommandBinding( System.Windows.Input.ApplicationCommands.Close, new System.Windows.Input.ExecutedRoutedEventHandler( this.OnCloseCommand ) ) );
    }

    internal Xceed.Wpf.DataGrid.ColumnFilterControlWindowConfiguration Configuration
    {
      get
      {
        return this.m_configuration;
      }
    }

    /// <summary>
    /// Moves the window to the placement rectangle's top-left corner, then shifts it left or up so
    /// it ends inside the rectangle's right and bottom edges, never below 0. An empty placement
    /// leaves the position untouched.
    /// </summary>
    private void UpdatePosition()
    {
      System.Windows.Rect placement = this.Configuration.Placement;

      if( placement.IsEmpty )
        return;

      // The window's size is read from its actual rendered corners, so this is only meaningful
      // after layout, which is why OnLoaded calls it.
      System.Windows.Rect windowRect = new System.Windows.Rect(
          this.PointToScreen( new System.Windows.Point( 0.0, 0.0 ) ),
          this.PointToScreen( new System.Windows.Point( this.ActualWidth, this.ActualHeight ) ) );

      System.Windows.Point newLocation = placement.TopLeft;

      // Adjust to keep inside parent.
      if( newLocation.X + windowRect.Width > placement.Right )
      {
        newLocation.X = System.Math.Max( 0.0, placement.Right - windowRect.Width );
      }

      if( newLocation.Y + windowRect.Height > placement.Bottom )
      {
        newLocation.Y = System.Math.Max( 0.0, placement.Bottom - windowRect.Height );
      }

      this.Left = newLocation.X;
      this.Top = newLocation.Y;
    }

    private void OnLoaded( object sender, System.Windows.RoutedEventArgs e )
    {
      // Unsubscribes first so the positioning and clearing below run only once.
      this.Loaded -= new System.Windows.RoutedEventHandler( this.OnLoaded );

      this.UpdatePosition();

      // Clearing after positioning returns the size limits and SizeToContent to their defaults, so
      // the resize grip can take the window past the starting bounds and later content changes no
      // longer resize it.
      this.ClearValue( System.Windows.FrameworkElement.MaxWidthProperty );
      this.ClearValue( System.Windows.FrameworkElement.MaxHeightProperty );
      this.ClearValue( System.Windows.FrameworkElement.MinWidthProperty );
      this.ClearValue( System.Windows.FrameworkElement.MinHeightProperty );
      this.ClearValue( System.Windows.Window.SizeToContentProperty );
    }

    private void OnCloseCommand( object sender, System.Windows.Input.ExecutedRoutedEventArgs e )
    {
      // Marks the command handled so it does not route further once this window is closing.
      e.Handled = true;
      this.Close();
    }

    private void OnFilterEditorClosed( object sender, System.Windows.RoutedEventArgs e )
    {
      this.Close();
    }

    /// <summary>
    /// Read-only; the window never replaces its configuration after construction.
    /// </summary>
    private readonly Xceed.Wpf.DataGrid.ColumnFilterControlWindowConfiguration m_configuration;

    internal static readonly System.Windows.RoutedEvent ClosedEvent;
  }

  /// <summary>
  /// Immutable carrier of the window's start-up settings. Only the grid context is checked for
  /// null; the filter context may be null, and an empty Placement means the window is not
  /// repositioned.
  /// </summary>
  internal sealed class ColumnFilterControlWindowConfiguration
  {
    internal ColumnFilterControlWindowConfiguration( Xceed.Wpf.DataGrid.DataGridContext dataGridContext, Xceed.Wpf.DataGrid.ColumnFilterContext filterContext, System.Windows.Size startMinSize, System.Windows.Size startMaxSize, System.Windows.Rect placement )
    {
      if( dataGridContext == null )
        throw new System.ArgumentNullException( "dataGridContext" );

      this.m_dataGridContext = dataGridContext;
      this.m_filterContext = filterContext;
      this.m_startMinSize = startMinSize;
      this.m_startMaxSize = startMaxSize;
      this.m_placement = placement;
    }

    internal Xceed.Wpf.DataGrid.DataGridContext DataGridContext
    {
      get
      {
        return m_dataGridContext;
      }
    }

    internal Xceed.Wpf.DataGrid.ColumnFilterContext FilterContext
    {
      get
      {
        return m_filterContext;
      }
    }

    /// <summary>
    /// Applied as the window's minimum size only until its first load.
    /// </summary>
    internal System.Windows.Size StartMinSize
    {
      get
      {
        return m_startMinSize;
      }
    }

    internal System.Windows.Size StartMaxSize
    {
      get
      {
        return m_startMaxSize;
      }
    }

    /// <summary>
    /// Its right and bottom edges are the limits UpdatePosition keeps the window inside.
    /// </summary>
    internal System.Windows.Rect Placement
    {
      get
      {
        return m_placement;
      }
    }

    private readonly Xceed.Wpf.DataGrid.DataGridContext m_dataGridContext;
    private readonly Xceed.Wpf.DataGrid.ColumnFilterContext m_filterContext;
    private readonly System.Windows.Size m_startMinSize;
    private readonly System.Windows.Size m_startMaxSize;
    private readonly System.Windows.Rect m_placement;
  }

  /// <summary>
  /// Implements IWeakEventListener so subscribing to a filter context through
  /// PropertyChangedEventManager does not keep the button alive.
  /// </summary>
  public class ColumnFilterControlToggleButton : System.Windows.Controls.Primitives.ToggleButton, System.Windows.IWeakEventListener
  {
    /// <summary>
    /// Overrides ColumnFilterContextProperty metadata for this type only, so the button is notified
    /// whenever its filter context value changes and can move its listener and refresh its flags.
    /// </summary>
    static ColumnFilterControlToggleButton()
    {
      Xceed.Wpf.DataGrid.ColumnFilterControlToggleButton.HasFilterPropertyKey = System.Windows.DependencyProperty.RegisterReadOnly( "HasFilter", typeof(bool), typeof(Xceed.Wpf.DataGrid.ColumnFilterControlToggleButton), new System.Windows.PropertyMetadata( false ) );
      Xceed.Wpf.DataGrid.ColumnFilterControlToggleButton.CanFilterPropertyKey = System.Windows.DependencyProperty.RegisterReadOnly( "CanFilter", typeof(bool), typeof(Xceed.Wpf.DataGrid.ColumnFilterControlToggleButton), new System.Windows.PropertyMetadata( false ) );

      System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof(Xceed.Wpf.DataGrid.ColumnFilterControlToggleButton), new System.Windows.FrameworkPropertyMetadata( typeof(Xceed.Wpf.DataGrid.ColumnFilterControlToggleButton) ) );

      // The public property fields come from the keys, so the keys must be registered first.
      Xceed.Wpf.DataGrid.ColumnFilterControlToggleButton.HasFilterProperty = Xceed.Wpf.DataGrid.ColumnFilterControlToggleButton.HasFilterPropertyKey.DependencyProperty;
      Xceed.Wpf.DataGrid.ColumnFilterControlToggleButton.CanFilterProperty = Xceed.Wpf.DataGrid.ColumnFilterControlToggleButton.CanFilterPropertyKey.DependencyProperty;

      Xceed.Wpf.DataGrid.ColumnFilterControl.ColumnFilterContextProperty.OverrideMetadata( typeof( Xceed.Wpf.DataGrid.ColumnFilterControlToggleButton ), new System.Windows.FrameworkPropertyMetadata(
        new System.Windows.PropertyChangedCallback( Xceed.Wpf.DataGrid.ColumnFilterControlToggleButton.OnColumnFilterContextChanged ) ) );
    }

    /// <summary>
    /// StaysOpen false lets an outside click close the popup; Relative placement plus the
    /// VerticalOffset set in OnChecked drops it just below the button. One ColumnFilterControl is
    /// created per button and reused on every opening.
    /// </summary>
    public ColumnFilterControlToggleButton()
    {
      this.m_popup.Closed += new System.EventHandler( this.OnPopupClosed );
      this.m_popup.PopupAnimation = System.Windows.Controls.Primitives.PopupAnimation.Slide;
      this.m_popup.StaysOpen = false;
      this.m_popup.AllowsTransparency = true;
      this.m_popup.PlacementTarget = this;
      this.m_popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
      this.m_popup.Child = new Xceed.Wpf.DataGrid.ColumnFilterControl();
    }

    public bool HasFilter
    {
      get
      {
        return (bool)this.GetValue( Xceed.Wpf.DataGrid.ColumnFilterControlToggleButton.HasFilterProperty );
      }
    }

    private bool CalculateHasFilter()
    {
      Xceed.Wpf.DataGrid.ColumnFilterContext filterContext = Xceed.Wpf.DataGrid.ColumnFilterControl.GetColumnFilterContext( this );

      // False when no filter context is set.
      return ( ( filterContext != null ) && ( filterContext.HasFilter ) );
    }

    private void UpdateHasFilter()
    {
      this.SetValue( Xceed.Wpf.DataGrid.ColumnFilterControlToggleButton.HasFilterPropertyKey, this.CalculateHasFilter() );
    }

    public bool CanFilter
    {
      get
      {
        return (bool)this.GetValue( Xceed.Wpf.DataGrid.ColumnFilterControlToggleButton.CanFilterProperty );
      }
    }

    /// <summary>
    /// A null context gives false; with auto filtering enabled it gives true; otherwise it depends
    /// on whether the expression editor can be opened.
    /// </summary>
    private bool CalculateCanFilter()
    {
      Xceed.Wpf.DataGrid.ColumnFilterContext filterContext = Xceed.Wpf.DataGrid.ColumnFilterControl.GetColumnFilterContext( this );

      if( filterContext == null )
        return false;

      if( filterContext.IsAutoFilteringEnabled )
        return true;

      return Xceed.Wpf.DataGrid.ColumnFilterControl.CanOpenFilterExpressionEditor( filterContext );
    }

    private void UpdateCanFilter()
    {
      this.SetValue( Xceed.Wpf.DataGrid.ColumnFilterControlToggleButton.CanFilterPropertyKey, this.CalculateCanFilter() );
    }

    /// <summary>
    /// A null context or one with auto filtering enabled takes the popup path; the editor path is
    /// taken only when auto filtering is off and the editor can open.
    /// </summary>
    protected override void OnChecked( System.Windows.RoutedEventArgs e )
    {
      base.OnChecked( e );

      Xceed.Wpf.DataGrid.ColumnFilterContext filterContext = Xceed.Wpf.DataGrid.ColumnFilterControl.GetColumnFilterContext( this );

      if( this.ShouldOpenFilterExpressionEditor( filterContext ) )
      {
        Xceed.Wpf.DataGrid.ColumnFilterControl.ShowFilterExpressionEditor( filterContext, this );

        // We need reset the value of the IsChecked property (of the ToogleButton).
        this.Dispatcher.BeginInvoke( new System.Action( () => this.SetCurrentValue( System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, false ) ), System.Windows.Threading.DispatcherPriority.Send );
      }
      else
      {
        // The popup is offset by the button's height so it sits below it; a non-finite height
        // falls back to 0. For example, a 22-high button places the popup 22 below its top.
        double renderHeight = this.RenderSize.Height;
        this.m_popup.VerticalOffset = (double.IsInfinity( renderHeight ) || double.IsNaN( renderHeight )) ? 0.0 : renderHeight;
        this.m_popup.IsOpen = true;
      }
    }

    protected override void OnUnchecked( System.Windows.RoutedEventArgs e )
    {
      base.OnUnchecked( e );

      // Closing here covers the user clicking the button again while the popup is open.
      this.m_popup.IsOpen = false;
    }

    protected internal virtual void PrepareDefaultStyleKey( Xceed.Wpf.DataGrid.Views.ViewBase view )
    {
      Xceed.Wpf.DataGrid.Views.ViewBase.SetDefaultStyleKey( this, view, typeof( Xceed.Wpf.DataGrid.ColumnFilterControlToggleButton ), System.Windows.FrameworkElement.DefaultStyleKeyProperty );
    }

    private bool ShouldOpenFilterExpressionEditor( Xceed.Wpf.DataGrid.ColumnFilterContext filterContext )
    {
      return ( ( filterContext != null ) && ( filterContext.IsAutoFilteringEnabled == false ) && Xceed.Wpf.DataGrid.ColumnFilterControl.CanOpenFilterExpressionEditor( filterContext ) );
    }

    /// <summary>
    /// Syncs IsChecked after the popup closes itself. If the closing click is on the button, the
    /// button's own toggle unchecks it; unchecking here too would let that toggle check it again
    /// and reopen the popup.
    /// </summary>
    private void OnPopupClosed( object sender, System.EventArgs e )
    {
      if( this.IsPressed )
        return;

      // SetCurrentValue keeps any binding on IsChecked in place.
      this.SetCurrentValue( System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, false );
    }

    /// <summary>
    /// Moves the weak listener from the old context to the new one and recomputes both flags. An
    /// empty property name subscribes to changes of every property.
    /// </summary>
    private static void OnColumnFilterContextChanged( System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e )
    {
      Xceed.Wpf.DataGrid.ColumnFilterControlToggleButton obj = sender as Xceed.Wpf.DataGrid.ColumnFilterControlToggleButton;
      if( obj == null )
        return;

      Xceed.Wpf.DataGrid.ColumnFilterContext oldFilterContext = (Xceed.Wpf.DataGrid.ColumnFilterContext)e.OldValue;
      Xceed.Wpf.DataGrid.ColumnFilterContext newFilterContext = (Xceed.Wpf.DataGrid.ColumnFilterContext)e.NewValue;

      if( oldFilterContext != null )
      {
        System.ComponentModel.PropertyChangedEventManager.RemoveListener( oldFilterContext, obj, string.Empty );
      }

      if( newFilterContext != null )
      {
        System.ComponentModel.PropertyChangedEventManager.AddListener( newFilterContext, obj, string.Empty );
      }

      obj.UpdateCanFilter();
      obj.UpdateHasFilter();
    }

    private void OnFilterContextPropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
    {
      string propertyName = e.PropertyName;

      // A null or empty name means all properties may have changed, so both flags are recomputed.
      if( string.IsNullOrEmpty( propertyName ) || ( propertyName == Xceed.Wpf.DataGrid.ColumnFilterContext.HasFilterProperty.Name ) )
      {
        this.UpdateHasFilter();
      }

      // CanFilter depends on these three filtering settings, matching what CalculateCanFilter and
      // ColumnFilterControl.CanOpenFilterExpressionEditor read.
      if( string.IsNullOrEmpty( propertyName ) ||
        ( propertyName == Xceed.Wpf.DataGrid.ColumnFilterContext.IsAdvancedFilteringEnabledProperty.Name ) ||
        ( propertyName == Xceed.Wpf.DataGrid.ColumnFilterContext.IsAutoFilteringEnabledProperty.Name ) ||
        ( propertyName == Xceed.Wpf.DataGrid.ColumnFilterContext.AdvancedFilterModeProperty.Name ) )
      {
        this.UpdateCanFilter();
      }
    }

    #region IWeakEventListener Members

    bool System.Windows.IWeakEventListener.ReceiveWeakEvent( System.Type managerType, object sender, System.EventArgs e )
    {
      return this.OnReceiveWeakEvent( managerType, sender, e );
    }

    #endregion

    /// <summary>
    /// Returns true for any PropertyChangedEventManager event but acts only when the sender is the
    /// current filter context, so late events from a replaced context are ignored. Events from
    /// other managers return false.
    /// </summary>
    protected virtual bool OnReceiveWeakEvent( System.Type managerType, object sender, System.EventArgs e )
    {
      if( typeof(System.ComponentModel.PropertyChangedEventManager) == managerType )
      {
        if( sender == Xceed.Wpf.DataGrid.ColumnFilterControl.GetColumnFilterContext( this ) )
        {
          this.OnFilterContextPropertyChanged( sender, (System.ComponentModel.PropertyChangedEventArgs)e );
        }
      }
      else
      {
        return false;
      }

      return true;
    }

    private readonly System.Windows.Controls.Primitives.Popup m_popup = new System.Windows.Controls.Primitives.Popup();

    /// <summary>
    /// The keys are private, so only this class can set HasFilter and CanFilter; callers can only
    /// read them.
    /// </summary>
    private static readonly System.Windows.DependencyPropertyKey HasFilterPropertyKey;
    public static readonly System.Windows.DependencyProperty HasFilterProperty;

    private static readonly System.Windows.DependencyPropertyKey CanFilterPropertyKey;
    public static readonly System.Windows.DependencyProperty CanFilterProperty;
  }
}
