/*
 * Hosts the filtering UI for one grid column. It mirrors the state of an inherited
 * ColumnFilterContext into five read-only flags, and four per-instance command bindings use those
 * flags to decide whether they can run. The context is tracked through a weak PropertyChanged
 * listener, so each context change recomputes the flags and, through CommandManager requeries, the
 * enabled state of the commands. The auto-filter commands are forwarded to the templated
 * PART_AutoFilterControl. The set-advanced command opens a modal window holding a
 * FilterExpressionEditor bound back to the context, and the clear-advanced command nulls the
 * context's criterion. The owning grid comes from the ParentDataGridControl attached value, or
 * else from the context's DataGridContext, and its view decides the default style key.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Xceed.Wpf.DataGrid.Views;
using Xceed.Utils.Wpf;

namespace Xceed.Wpf.DataGrid
{
  /// <summary>
  /// The template may supply an AutoFilterControl under this name. OnApplyTemplate stores it, and
  /// without it both auto-filter commands report that they cannot execute.
  /// </summary>
  [TemplatePart( Name = "PART_AutoFilterControl", Type = typeof( AutoFilterControl ) )]
  public class ColumnFilterControl : System.Windows.Controls.Control, System.ComponentModel.INotifyPropertyChanged, System.Windows.IWeakEventListener
  {
    /// <summary>
    /// The commands are shared statically, while the handlers that give them meaning are bound per
    /// instance in the constructor.
    /// </summary>
    public static readonly RoutedCommand SelectAllAutoFilter;
    public static readonly RoutedCommand ClearAllAutoFilter;

    public static readonly RoutedCommand SetAdvancedFilter;
    public static readonly RoutedCommand ClearAdvancedFilter;

    /// <summary>
    /// Creates the commands once per type, sets the default style key, and hooks
    /// ParentDataGridControl changes so that the cached grid is recomputed.
    /// </summary>
    static ColumnFilterControl()
    {
      SelectAllAutoFilter = new RoutedCommand( "SelectAllAutoFilter", typeof( ColumnFilterControl ) );
      ClearAllAutoFilter = new RoutedCommand( "ClearAllAutoFilter", typeof( ColumnFilterControl ) );

      SetAdvancedFilter = new RoutedCommand( "SetAdvancedFilter", typeof( ColumnFilterControl ) );
      ClearAdvancedFilter = new RoutedCommand( "ClearAdvancedFilter", typeof( ColumnFilterControl ) );

      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( ColumnFilterControl ), new FrameworkPropertyMetadata( typeof( ColumnFilterControl ) ) );
      // Overriding the metadata adds a change callback for this type only. When the grid's
      // attached parent reference changes, UpdateDataGridControl re-resolves the grid and rewires
      // the view listener.
      DataGridControl.ParentDataGridControlPropertyKey.OverrideMetadata( typeof( ColumnFilterControl ), new FrameworkPropertyMetadata( OnParentDataGridControlChanged ) );
    }

    /// <summary>
    /// Binding on this instance means the commands resolve here when they are raised from this
    /// control or its descendants, and each handler marks the event handled.
    /// </summary>
    public ColumnFilterControl()
    {
      this.CommandBindings.Add( new CommandBinding( ColumnFilterControl.SelectAllAutoFilter, OnSelectAllAutoFilterExecuted, OnSelectAllAutoFilterCanExecute ) );
      this.CommandBindings.Add( new CommandBinding( ColumnFilterControl.ClearAllAutoFilter, OnClearAllAutoFilterExecuted, OnClearAllAutoFilterCanExecute ) );

      this.CommandBindings.Add( new CommandBinding( ColumnFilterControl.SetAdvancedFilter, OnSetAdvancedFilterExecuted, OnSetAdvancedFilterCanExecute ) );
      this.CommandBindings.Add( new CommandBinding( ColumnFilterControl.ClearAdvancedFilter, OnClearAdvancedFilterExecuted, OnClearAdvancedFilterCanExecute ) );

      // A RoutedCommand raises CanExecuteChanged whenever CommandManager suggests a requery, so
      // CanSelectAllAutoFilter is recomputed on each such pass.
      AutoFilterControl.SelectAllAutoFilterValues.CanExecuteChanged += OnAutoFilterControlSelectAllCanExecuteChanged;
    }

    /// <summary>
    /// These appearance properties have no change callbacks, and nothing in this class reads them.
    /// A change still surfaces as PropertyChanged through the OnPropertyChanged override.
    /// </summary>
    public Brush ContentBackground
    {
      get
      {
        return ( Brush )this.GetValue( ColumnFilterControl.ContentBackgroundProperty );
      }

      set
      {
        this.SetValue( ColumnFilterControl.ContentBackgroundProperty, value );
      }
    }
    public static readonly DependencyProperty ContentBackgroundProperty
        = DependencyProperty.Register( "ContentBackground", typeof( Brush ), typeof( ColumnFilterControl ), new FrameworkPropertyMetadata( null ) );

    public Thickness ContentBorderThickness
    {
      get
      {
        return ( Thickness )this.GetValue( ColumnFilterControl.ContentBorderThicknessProperty );
      }

      set
      {
        this.SetValue( ColumnFilterControl.ContentBorderThicknessProperty, value );
      }
    }
    /// <summary>
    /// The default Thickness is zero on every side.
    /// </summary>
    public static readonly DependencyProperty ContentBorderThicknessProperty
        = DependencyProperty.Register( "ContentBorderThickness", typeof( Thickness ), typeof( ColumnFilterControl ), new FrameworkPropertyMetadata( new System.Windows.Thickness() ) );

    public Brush ContentBorderBrush
    {
      get
      {
        return ( Brush )this.GetValue( ColumnFilterControl.ContentBorderBrushProperty );
      }

      set
      {
        this.SetValue( ColumnFilterControl.ContentBorderBrushProperty, value );
      }
    }
    public static readonly DependencyProperty ContentBorderBrushProperty
        = DependencyProperty.Register( "ContentBorderBrush", typeof( Brush ), typeof( ColumnFilterControl ), new FrameworkPropertyMetadata( null ) );

    public Brush ToolBarBackground
    {
      get
      {
        return ( Brush )this.GetValue( ColumnFilterControl.ToolBarBackgroundProperty );
      }

      set
      {
        this.SetValue( ColumnFilterControl.ToolBarBackgroundProperty, value );
      }
    }
    public static readonly DependencyProperty ToolBarBackgroundProperty
        = DependencyProperty.Register( "ToolBarBackground", typeof( Brush ), typeof( ColumnFilterControl ), new FrameworkPropertyMetadata( null ) );

    public Thickness ToolBarBorderThickness
    {
      get
      {
        return ( Thickness )this.GetValue( ColumnFilterControl.ToolBarBorderThicknessProperty );
      }

      set
      {
        this.SetValue( ColumnFilterControl.ToolBarBorderThicknessProperty, value );
      }
    }
    public static readonly DependencyProperty ToolBarBorderThicknessProperty
        = DependencyProperty.Register( "ToolBarBorderThickness", typeof( Thickness ), typeof( ColumnFilterControl ), new FrameworkPropertyMetadata( new System.Windows.Thickness() ) );

    public Brush ToolBarBorderBrush
    {
      get
      {
        return ( Brush )this.GetValue( ColumnFilterControl.ToolBarBorderBrushProperty );
      }

      set
      {
        this.SetValue( ColumnFilterControl.ToolBarBorderBrushProperty, value );
      }
    }
    public static readonly DependencyProperty ToolBarBorderBrushProperty
        = DependencyProperty.Register( "ToolBarBorderBrush", typeof( Brush ), typeof( ColumnFilterControl ), new FrameworkPropertyMetadata( null ) );

    public Brush ToolBarSeparatorBrush
    {
      get
      {
        return ( Brush )this.GetValue( ColumnFilterControl.ToolBarSeparatorBrushProperty );
      }

      set
      {
        this.SetValue( ColumnFilterControl.ToolBarSeparatorBrushProperty, value );
      }
    }
    public static readonly DependencyProperty ToolBarSeparatorBrushProperty
        = DependencyProperty.Register( "ToolBarSeparatorBrush", typeof( Brush ), typeof( ColumnFilterControl ), new FrameworkPropertyMetadata( null ) );

    #region HasAutoFilter READ-ONLY DependencyProperty

    /// <summary>
    /// This is read-only to callers and is written only by UpdateHasAutoFilter through the private
    /// key.
    /// </summary>
    public bool HasAutoFilter
    {
      get
      {
        return ( bool )this.GetValue( HasAutoFilterProperty );
      }
    }

    private static readonly DependencyPropertyKey HasAutoFilterPropertyKey
        = DependencyProperty.RegisterReadOnly(
            "HasAutoFilter",
            typeof( bool ),
            typeof( ColumnFilterControl ),
            new PropertyMetadata( false, OnHasAutoFilterChanged ) );

    public static readonly DependencyProperty HasAutoFilterProperty
        = HasAutoFilterPropertyKey.DependencyProperty;

    /// <summary>
    /// Asks CommandManager to re-raise CanExecute queries, so that command sources refresh their
    /// enabled state after this flag flips.
    /// </summary>
    protected virtual void OnHasAutoFilterChanged( bool oldValue, bool newValue )
    {
      CommandManager.InvalidateRequerySuggested();
    }

    /// <summary>
    /// WPF calls this static callback, which forwards to the virtual overload so that subclasses
    /// can react with typed values.
    /// </summary>
    private static void OnHasAutoFilterChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ColumnFilterControl columnFilterControl = sender as ColumnFilterControl;
      if( columnFilterControl == null )
        return;

      columnFilterControl.OnHasAutoFilterChanged( ( bool )e.OldValue, ( bool )e.NewValue );
    }

    private void UpdateHasAutoFilter()
    {
      this.SetValue( ColumnFilterControl.HasAutoFilterPropertyKey, this.CalculateHasAutoFilter() );
    }

    /// <summary>
    /// This is false when no context is inherited; otherwise it is the context's
    /// HasAutoFilterValues.
    /// </summary>
    private bool CalculateHasAutoFilter()
    {
      ColumnFilterContext context = ColumnFilterControl.GetColumnFilterContext( this );

      return ( context != null )
        && ( context.HasAutoFilterValues );
    }
    #endregion

    #region HasAdvancedFilter READ-ONLY DependencyProperty

    public bool HasAdvancedFilter
    {
      get
      {
        return ( bool )this.GetValue( HasAdvancedFilterProperty );
      }
    }

    private static readonly DependencyPropertyKey HasAdvancedFilterPropertyKey
        = DependencyProperty.RegisterReadOnly(
            "HasAdvancedFilter",
            typeof( bool ),
            typeof( ColumnFilterControl ),
            new PropertyMetadata( false, OnHasAdvancedFilterChanged ) );

    public static readonly DependencyProperty HasAdvancedFilterProperty
        = HasAdvancedFilterPropertyKey.DependencyProperty;

    /// <summary>
    /// The ClearAdvancedFilter CanExecute handler reads HasAdvancedFilter, so buttons bound to that
    /// command need this requery to update.
    /// </summary>
    protected virtual void OnHasAdvancedFilterChanged( bool oldValue, bool newValue )
    {
      CommandManager.InvalidateRequerySuggested();
    }

    private static void OnHasAdvancedFilterChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ColumnFilterControl columnFilterControl = sender as ColumnFilterControl;
      if( columnFilterControl == null )
        return;

      columnFilterControl.OnHasAdvancedFilterChanged( ( bool )e.OldValue, ( bool )e.NewValue );
    }

    private void UpdateHasAdvancedFilter()
    {
      this.SetValue( ColumnFilterControl.HasAdvancedFilterPropertyKey, this.CalculateHasAdvancedFilter() );
    }

    /// <summary>
    /// This is true only when a context exists and reports HasFilterCriterion.
    /// </summary>
    private bool CalculateHasAdvancedFilter()
    {
      ColumnFilterContext context = ColumnFilterControl.GetColumnFilterContext( this );

      return ( context != null )
        && ( context.HasFilterCriterion );
    }
    #endregion

    #region AllowAutoFilter READ-ONLY DependencyProperty

    public bool AllowAutoFilter
    {
      get
      {
        return ( bool )this.GetValue( ColumnFilterControl.AllowAutoFilterProperty );
      }
    }

    private static readonly DependencyPropertyKey AllowAutoFilterPropertyKey
        = DependencyProperty.RegisterReadOnly(
            "AllowAutoFilter",
            typeof( bool ),
            typeof( ColumnFilterControl ),
            new PropertyMetadata( false, OnAllowAutoFilterChanged ) );

    public static readonly DependencyProperty AllowAutoFilterProperty
        = ColumnFilterControl.AllowAutoFilterPropertyKey.DependencyProperty;

    /// <summary>
    /// CalculateCanSelectAllAutoFilter returns false whenever AllowAutoFilter is false, so that
    /// flag must be refreshed before the requery.
    /// </summary>
    protected virtual void OnAllowAutoFilterChanged( bool oldValue, bool newValue )
    {
      this.UpdateCanSelectAllAutoFilter();
      CommandManager.InvalidateRequerySuggested();
    }

    private static void OnAllowAutoFilterChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ColumnFilterControl columnFilterControl = sender as ColumnFilterControl;
      if( columnFilterControl == null )
        return;

      columnFilterControl.OnAllowAutoFilterChanged( ( bool )e.OldValue, ( bool )e.NewValue );
    }

    private bool CalculateAllowAutoFilter()
    {
      ColumnFilterContext context = ColumnFilterControl.GetColumnFilterContext( this );

      // This mirrors the context's IsAutoFilteringEnabled, and is false with no context.
      return ( context != null )
        && ( context.IsAutoFilteringEnabled );
    }

    private void UpdateAllowAutoFilter()
    {
      this.SetValue( ColumnFilterControl.AllowAutoFilterPropertyKey, this.CalculateAllowAutoFilter() );
    }
    #endregion

    #region AllowAdvancedFilter READ-ONLY DependencyProperty

    public bool AllowAdvancedFilter
    {
      get
      {
        return ( bool )this.GetValue( ColumnFilterControl.AllowAdvancedFilterProperty );
      }
    }

    private static readonly DependencyPropertyKey AllowAdvancedFilterPropertyKey
        = DependencyProperty.RegisterReadOnly(
            "AllowAdvancedFilter",
            typeof( bool ),
            typeof( ColumnFilterControl ),
            new PropertyMetadata( false, OnAllowAdvancedFilterChanged ) );

    public static readonly DependencyProperty AllowAdvancedFilterProperty
        = ColumnFilterControl.AllowAdvancedFilterPropertyKey.DependencyProperty;

    /// <summary>
    /// The SetAdvancedFilter CanExecute handler returns this flag directly.
    /// </summary>
    protected virtual void OnAllowAdvancedFilterChanged( bool oldValue, bool newValue )
    {
      CommandManager.InvalidateRequerySuggested();
    }

    private static void OnAllowAdvancedFilterChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ColumnFilterControl columnFilterControl = sender as ColumnFilterControl;
      if( columnFilterControl == null )
        return;

      columnFilterControl.OnAllowAdvancedFilterChanged( ( bool )e.OldValue, ( bool )e.NewValue );
    }

    /// <summary>
    /// This delegates to the shared rule in CanOpenFilterExpressionEditor. For example, a null
    /// context gives false.
    /// </summary>
    private bool CalculateAllowAdvancedFilter()
    {
      return ColumnFilterControl.CanOpenFilterExpressionEditor( ColumnFilterControl.GetColumnFilterContext( this ) );
    }

    private void UpdateAllowAdvancedFilter()
    {
      this.SetValue( ColumnFilterControl.AllowAdvancedFilterPropertyKey, this.CalculateAllowAdvancedFilter() );
    }
    #endregion

    #region CanSelectAllAutoFilter READ-ONLY DependencyProperty

    public bool CanSelectAllAutoFilter
    {
      get
      {
        return ( bool )this.GetValue( ColumnFilterControl.CanSelectAllAutoFilterProperty );
      }
    }

    private static readonly DependencyPropertyKey CanSelectAllAutoFilterPropertyKey
        = DependencyProperty.RegisterReadOnly(
            "CanSelectAllAutoFilter",
            typeof( bool ),
            typeof( ColumnFilterControl ),
            new PropertyMetadata( false, OnCanSelectAllAutoFilter ) );

    public static readonly DependencyProperty CanSelectAllAutoFilterProperty
        = ColumnFilterControl.CanSelectAllAutoFilterPropertyKey.DependencyProperty;

    /// <summary>
    /// This is an empty virtual hook for subclasses.
    /// </summary>
    protected virtual void OnCanSelectAllAutoFilter( bool oldValue, bool newValue )
    {
    }

    private static void OnCanSelectAllAutoFilter( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ColumnFilterControl columnFilterControl = sender as ColumnFilterControl;
      if( columnFilterControl == null )
        return;

      columnFilterControl.OnCanSelectAllAutoFilter( ( bool )e.OldValue, ( bool )e.NewValue );
    }

    private void UpdateCanSelectAllAutoFilter()
    {
      this.SetValue( ColumnFilterControl.CanSelectAllAutoFilterPropertyKey, this.CalculateCanSelectAllAutoFilter() );
    }

    /// <summary>
    /// This is false when auto filtering is off or no template part exists. Otherwise it asks the
    /// part's own SelectAllAutoFilterValues command, with the part as target, whether it can run.
    /// </summary>
    private bool CalculateCanSelectAllAutoFilter()
    {
      if( !this.AllowAutoFilter || m_autoFilterControl == null )
        return false;

      return AutoFilterControl.SelectAllAutoFilterValues.CanExecute( null, m_autoFilterControl );
    }
    #endregion

    #region ColumnFilterContext ATTACHED DependencyProperty

    /// <summary>
    /// The attached value inherits down the visual tree, so this control and any element below it
    /// read the context set on an ancestor.
    /// </summary>
    public static ColumnFilterContext GetColumnFilterContext( DependencyObject obj )
    {
      return ( ColumnFilterContext )obj.GetValue( ColumnFilterControl.ColumnFilterContextProperty );
    }

    public static void SetColumnFilterContext( DependencyObject obj, ColumnFilterContext value )
    {
      obj.SetValue( ColumnFilterControl.ColumnFilterContextProperty, value );
    }

    /// <summary>
    /// Because the value inherits, the change callback runs for every element that receives it, and
    /// the static handler filters out anything that is not a ColumnFilterControl.
    /// </summary>
    public static readonly DependencyProperty ColumnFilterContextProperty =
        DependencyProperty.RegisterAttached(
            "ColumnFilterContext",
            typeof( ColumnFilterContext ),
            typeof( ColumnFilterControl ),
            new FrameworkPropertyMetadata(
                default( ColumnFilterContext ),
                FrameworkPropertyMetadataOptions.Inherits,
                OnColumnFilterContextChanged ) );

    /// <summary>
    /// Swaps the weak listener from the old context to the new one. An empty name subscribes to
    /// every property change, and a weak listener keeps the context from holding this control
    /// alive.
    /// </summary>
    protected virtual void OnColumnFilterContextChanged( ColumnFilterContext oldValue, ColumnFilterContext newValue )
    {
      if( oldValue != null )
      {
        System.ComponentModel.PropertyChangedEventManager.RemoveListener( oldValue, this, string.Empty );
      }

      if( newValue != null )
      {
        System.ComponentModel.PropertyChangedEventManager.AddListener( newValue, this, string.Empty );
      }

      // The grid is resolved first because it can come from the new context's DataGridContext. The
      // four flags then recompute from the new context, or fall to false when it is null.
      this.UpdateDataGridControl();
      this.UpdateAllowAutoFilter();
      this.UpdateAllowAdvancedFilter();
      this.UpdateHasAutoFilter();
      this.UpdateHasAdvancedFilter();
    }

    private static void OnColumnFilterContextChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ColumnFilterControl columnFilterControl = sender as ColumnFilterControl;
      if( columnFilterControl == null )
        return;

      columnFilterControl.OnColumnFilterContextChanged( ( ColumnFilterContext )e.OldValue, ( ColumnFilterContext )e.NewValue );
    }
    #endregion

    #region DataGridControl READ-ONLY DependencyProperty

    /// <summary>
    /// This is private and read-only; it is written only through the key by UpdateDataGridControl.
    /// </summary>
    private DataGridControl DataGridControl
    {
      get
      {
        return ( DataGridControl )this.GetValue( ColumnFilterControl.DataGridControlProperty );
      }
    }

    private static readonly DependencyPropertyKey DataGridControlPropertyKey =
      DependencyProperty.RegisterReadOnly(
        "DataGridControl",
        typeof( DataGridControl ),
        typeof( ColumnFilterControl ),
        new FrameworkPropertyMetadata( null, OnDataGridControlChanged ) );

    private static readonly DependencyProperty DataGridControlProperty =
      DataGridControlPropertyKey.DependencyProperty;

    /// <summary>
    /// Moves the weak view-changed subscription to the new grid, then restyles for that grid's
    /// view, or for a null view when there is no grid.
    /// </summary>
    private void OnDataGridControlChanged( DataGridControl oldValue, DataGridControl newValue )
    {
      if( oldValue != null )
      {
        ViewChangedEventManager.RemoveListener( oldValue, this );
      }

      if( newValue != null )
      {
        ViewChangedEventManager.AddListener( newValue, this );
      }

      this.UpdateDefaultStyleKey( newValue );
    }

    private static void OnDataGridControlChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ColumnFilterControl columnFilterControl = sender as ColumnFilterControl;
      if( columnFilterControl == null )
        return;

      columnFilterControl.OnDataGridControlChanged( ( DataGridControl )e.OldValue, ( DataGridControl )e.NewValue );
    }

    /// <summary>
    /// The attached ParentDataGridControl wins when it is set. Otherwise the grid comes from the
    /// context's DataGridContext, and the result is null when both are missing.
    /// </summary>
    private DataGridControl CalculateDataGridControl()
    {
      DataGridControl dataGridControl = DataGridControl.GetParentDataGridControl( this );
      if( dataGridControl != null )
        return dataGridControl;

      ColumnFilterContext filterContext = ColumnFilterControl.GetColumnFilterContext( this );
      DataGridContext context = ( filterContext != null ) ? filterContext.DataGridContext : null;

      if( context != null )
        return context.DataGridControl;

      return null;
    }

    /// <summary>
    /// With no grid, the value is cleared back to its null default rather than set explicitly, so
    /// the change callback still unsubscribes from the previous grid.
    /// </summary>
    private void UpdateDataGridControl()
    {
      DataGridControl dataGridControl = this.CalculateDataGridControl();
      if( dataGridControl != null )
      {
        this.SetValue( ColumnFilterControl.DataGridControlPropertyKey, dataGridControl );
      }
      else
      {
        this.ClearValue( ColumnFilterControl.DataGridControlPropertyKey );
      }
    }
    #endregion

    /// <summary>
    /// The template can be reapplied. Only when the part instance actually changes are
    /// CanSelectAllAutoFilter and the command states recomputed.
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      AutoFilterControl oldAutoFilterControl = m_autoFilterControl;
      m_autoFilterControl = this.GetTemplateChild( "PART_AutoFilterControl" ) as AutoFilterControl;

      if( oldAutoFilterControl != m_autoFilterControl )
      {
        this.UpdateCanSelectAllAutoFilter();
        CommandManager.InvalidateRequerySuggested();
      }
    }

    /// <summary>
    /// This virtual lets subclasses choose the style key. The view is null when no grid is known.
    /// </summary>
    protected virtual void PrepareDefaultStyleKey( ViewBase view )
    {
      ViewBase.SetDefaultStyleKey( this, view, typeof( ColumnFilterControl ), FrameworkElement.DefaultStyleKeyProperty );
    }

    /// <summary>
    /// Every dependency property change is re-raised as PropertyChanged under the property's name,
    /// including changes to the read-only flags.
    /// </summary>
    protected override void OnPropertyChanged( DependencyPropertyChangedEventArgs e )
    {
      base.OnPropertyChanged( e );

      this.OnPropertyChanged( e.Property.Name );
    }

    /// <summary>
    /// Builds and shows a modal editor window for the given context, and does nothing when the
    /// context is null.
    /// </summary>
    internal static void ShowFilterExpressionEditor( ColumnFilterContext filterContext, DependencyObject owner )
    {
      if( filterContext == null )
        return;

      FilterExpressionEditor filterExpressionEditor = ColumnFilterControl.CreateFilterExpressionEditor();
      if( filterExpressionEditor == null )
        return;

      FrameworkElement ownerElement = owner as FrameworkElement;
      // The bounds run from the owner's top-left corner to its bottom-right corner in screen
      // space. For example, an owner at screen (100,50) that is 120 by 30 gives
      // Rect(100,50,120,30) when no transforms apply. A non-FrameworkElement owner gives
      // Rect.Empty.
      Rect windowPresentationBounds = ( ownerElement != null ) ? new Rect( ownerElement.PointToScreen( new Point( 0, 0 ) ), ownerElement.PointToScreen( new Point( ownerElement.ActualWidth, ownerElement.ActualHeight ) ) ) : Rect.Empty;

      // The fixed limits of 200 by 200 and 800 by 800 go into the window configuration together
      // with the owner bounds.
      Size windowsMinSize = new Size( 200, 200 );
      Size windowsMaxSize = new Size( 800, 800 );

      ColumnFilterControlWindowConfiguration configuration = new ColumnFilterControlWindowConfiguration( filterContext.DataGridContext, filterContext, windowsMinSize, windowsMaxSize, windowPresentationBounds );

      ColumnFilterControlWindow filterExpressionEditorWindow = new ColumnFilterControlWindow( configuration );
      // The setup is batched between BeginInit and EndInit, and the finally block ensures EndInit
      // runs even if setting Title, Content or Owner throws.
      filterExpressionEditorWindow.BeginInit();
      try
      {
        ColumnBase column = filterContext.Column;
        // The title is replaced only when the column's AdvancedFilterControlTitle is a non-empty
        // string. A missing column or a non-string value leaves the window's own title.
        string advTitle = ( column != null ) ? column.AdvancedFilterControlTitle as string : null;

        if( !string.IsNullOrEmpty( advTitle ) )
        {
          filterExpressionEditorWindow.Title = advTitle;
        }

        filterExpressionEditorWindow.Content = filterExpressionEditor;
        filterExpressionEditorWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        if( owner != null )
        {
          // CenterOwner needs an Owner, so the window that contains the owner element is found by
          // walking up its tree.
          filterExpressionEditorWindow.Owner = TreeHelper.FindParent<System.Windows.Window>( owner );
        }
      }
      finally
      {
        filterExpressionEditorWindow.EndInit();
      }

      // ShowDialog blocks until the window closes. The editor's two-way criterion binding is what
      // carries edits back into the context.
      filterExpressionEditorWindow.ShowDialog();
    }

    /// <summary>
    /// This is false without a context or when advanced filtering is disabled. It is true in Always
    /// mode. Otherwise it needs auto filtering enabled and the WithAutoFilter flag set; for
    /// example, that mode with auto filtering off gives false.
    /// </summary>
    internal static bool CanOpenFilterExpressionEditor( ColumnFilterContext filterContext )
    {
      if( ( filterContext == null ) || !filterContext.IsAdvancedFilteringEnabled )
        return false;

      AdvancedFilterMode advancedFilterMode = filterContext.AdvancedFilterMode;

      if( advancedFilterMode == AdvancedFilterMode.Always )
        return true;

      return
        ( filterContext.IsAutoFilteringEnabled )
        && ( ( advancedFilterMode & AdvancedFilterMode.WithAutoFilter ) == AdvancedFilterMode.WithAutoFilter );
    }

    /// <summary>
    /// Each binding uses RelativeSource Self with a path that starts at the editor's own inherited
    /// ColumnFilterContext. The editor therefore picks up the context from whichever ancestor in
    /// its tree sets it, and the bindings resolve again if that context changes.
    /// </summary>
    private static FilterExpressionEditor CreateFilterExpressionEditor()
    {
      FilterExpressionEditor filterExpressionEditor = new FilterExpressionEditor();

      System.Windows.Data.Binding dataTypeBinding = new System.Windows.Data.Binding();
      dataTypeBinding.Path = new PropertyPath( "(0).(1).DataType", ColumnFilterControl.ColumnFilterContextProperty, ColumnFilterContext.ItemPropertyProperty );
      dataTypeBinding.RelativeSource = System.Windows.Data.RelativeSource.Self;

      System.Windows.Data.Binding filterCriterionBinding = new System.Windows.Data.Binding();
      filterCriterionBinding.Path = new PropertyPath( "(0).(1)", ColumnFilterControl.ColumnFilterContextProperty, ColumnFilterContext.FilterCriterionProperty );
      // Only the criterion binding is made two-way, so edits in the editor write back to the
      // context's FilterCriterion.
      filterCriterionBinding.Mode = System.Windows.Data.BindingMode.TwoWay;
      filterCriterionBinding.RelativeSource = System.Windows.Data.RelativeSource.Self;

      System.Windows.Data.Binding columnBinding = new System.Windows.Data.Binding();
      columnBinding.Path = new PropertyPath( "(0).(1)", ColumnFilterControl.ColumnFilterContextProperty, ColumnFilterContext.ColumnProperty );
      columnBinding.RelativeSource = System.Windows.Data.RelativeSource.Self;

      System.Windows.Data.Binding filterExpressionEditorStyleBinding = new System.Windows.Data.Binding();
      // The style is taken from the column's FilterExpressionEditorStyle, three steps down the
      // path from the context.
      filterExpressionEditorStyleBinding.Path = new PropertyPath( "(0).(1).(2)", ColumnFilterControl.ColumnFilterContextProperty, ColumnFilterContext.ColumnProperty, ColumnBase.FilterExpressionEditorStyleProperty );
      filterExpressionEditorStyleBinding.RelativeSource = System.Windows.Data.RelativeSource.Self;

      System.Windows.Data.BindingOperations.SetBinding( filterExpressionEditor, FilterExpressionEditor.DataTypeProperty, dataTypeBinding );
      System.Windows.Data.BindingOperations.SetBinding( filterExpressionEditor, FilterExpressionEditor.FilterCriterionProperty, filterCriterionBinding );
      System.Windows.Data.BindingOperations.SetBinding( filterExpressionEditor, FilterExpressionEditor.ColumnProperty, columnBinding );
      System.Windows.Data.BindingOperations.SetBinding( filterExpressionEditor, FilterExpressionEditor.StyleProperty, filterExpressionEditorStyleBinding );

      return filterExpressionEditor;
    }

    /// <summary>
    /// This runs through the metadata override set in the static constructor.
    /// </summary>
    private static void OnParentDataGridControlChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ColumnFilterControl columnFilterControl = sender as ColumnFilterControl;
      if( columnFilterControl == null )
        return;

      columnFilterControl.UpdateDataGridControl();
    }

    /// <summary>
    /// The view is null when no grid is known, and PrepareDefaultStyleKey decides the key for that
    /// case.
    /// </summary>
    private void UpdateDefaultStyleKey( DataGridControl dataGridControl )
    {
      ViewBase view = ( dataGridControl != null ) ? dataGridControl.GetView() : null;

      this.PrepareDefaultStyleKey( view );
    }

    /// <summary>
    /// An empty or null property name means every property changed, so each flag is recomputed.
    /// Otherwise only the flags that depend on the named property update.
    /// </summary>
    private void OnColumnFilterContextPropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
    {
      string propertyName = e.PropertyName;
      if( string.IsNullOrEmpty( propertyName )
          || ( propertyName == ColumnFilterContext.AllowAutoFilterProperty.Name ) )
      {
        this.UpdateAllowAutoFilter();
      }

      // The advanced flag also depends on auto filtering, because CanOpenFilterExpressionEditor
      // consults IsAutoFilteringEnabled for WithAutoFilter mode.
      if( string.IsNullOrEmpty( propertyName )
          || ( propertyName == ColumnFilterContext.AllowAdvancedFilterProperty.Name )
          || ( propertyName == ColumnFilterContext.AllowAutoFilterProperty.Name ) )
      {
        this.UpdateAllowAdvancedFilter();
      }

      if( string.IsNullOrEmpty( propertyName )
          || ( propertyName == ColumnFilterContext.HasAutoFilterValuesProperty.Name ) )
      {
        this.UpdateHasAutoFilter();
      }

      if( string.IsNullOrEmpty( propertyName )
          || ( propertyName == ColumnFilterContext.HasFilterCriterionProperty.Name ) )
      {
        this.UpdateHasAdvancedFilter();
      }
    }

    /// <summary>
    /// The event is marked handled first, so routing stops even when nothing runs. The part's own
    /// command is then checked again and executed with the part as target.
    /// </summary>
    private void OnSelectAllAutoFilterExecuted( object sender, ExecutedRoutedEventArgs e )
    {
      e.Handled = true;

      AutoFilterControl autoFilterControl = m_autoFilterControl;
      if( autoFilterControl == null )
        return;

      RoutedCommand command = AutoFilterControl.SelectAllAutoFilterValues;
      if( !command.CanExecute( null, autoFilterControl ) )
        return;

      command.Execute( null, autoFilterControl );
    }

    /// <summary>
    /// This uses the same test as CalculateCanSelectAllAutoFilter, but evaluated live rather than
    /// read from the cached flag.
    /// </summary>
    private void OnSelectAllAutoFilterCanExecute( object sender, CanExecuteRoutedEventArgs e )
    {
      e.Handled = true;
      e.CanExecute =
        ( this.AllowAutoFilter )
        && ( m_autoFilterControl != null )
        && AutoFilterControl.SelectAllAutoFilterValues.CanExecute( null, m_autoFilterControl );
    }

    private void OnClearAllAutoFilterExecuted( object sender, ExecutedRoutedEventArgs e )
    {
      e.Handled = true;

      AutoFilterControl autoFilterControl = m_autoFilterControl;
      if( autoFilterControl == null )
        return;

      RoutedCommand command = AutoFilterControl.ClearAutoFilterValues;
      if( !command.CanExecute( null, autoFilterControl ) )
        return;

      command.Execute( null, autoFilterControl );
    }

    /// <summary>
    /// This uses the same gate as select-all, but it queries the part's ClearAutoFilterValues
    /// command.
    /// </summary>
    private void OnClearAllAutoFilterCanExecute( object sender, CanExecuteRoutedEventArgs e )
    {
      e.Handled = true;
      e.CanExecute =
        ( this.AllowAutoFilter )
        && ( m_autoFilterControl != null )
        && AutoFilterControl.ClearAutoFilterValues.CanExecute( null, m_autoFilterControl );
    }

    /// <summary>
    /// This control is passed as owner, so the dialog is positioned from this control's bounds and
    /// owned by its window.
    /// </summary>
    private void OnSetAdvancedFilterExecuted( object sender, ExecutedRoutedEventArgs e )
    {
      e.Handled = true;

      ColumnFilterContext filterContext = ColumnFilterControl.GetColumnFilterContext( this );
      if( filterContext == null )
        return;

      ColumnFilterControl.ShowFilterExpressionEditor( filterContext, this );
    }

    private void OnSetAdvancedFilterCanExecute( object sender, CanExecuteRoutedEventArgs e )
    {
      e.Handled = true;
      e.CanExecute = this.AllowAdvancedFilter;
    }

    private void OnClearAdvancedFilterExecuted( object sender, ExecutedRoutedEventArgs e )
    {
      e.Handled = true;

      ColumnFilterContext filterContext = ColumnFilterControl.GetColumnFilterContext( this );
      if( filterContext == null )
        return;

      // A null criterion clears the advanced filter. If the context then raises PropertyChanged
      // for HasFilterCriterion, HasAdvancedFilter follows through the weak listener.
      filterContext.FilterCriterion = null;
    }

    private void OnClearAdvancedFilterCanExecute( object sender, CanExecuteRoutedEventArgs e )
    {
      e.Handled = true;
      e.CanExecute = this.HasAdvancedFilter;
    }

    /// <summary>
    /// This runs on every CommandManager requery pass, because it is attached to the static routed
    /// command.
    /// </summary>
    private void OnAutoFilterControlSelectAllCanExecuteChanged( object sender, System.EventArgs e )
    {
      this.UpdateCanSelectAllAutoFilter();
    }

    #region INotifyPropertyChanged Members

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// This raises the event through a local copy of the handler, so the null check and the call
    /// see the same delegate.
    /// </summary>
    protected virtual void OnPropertyChanged( string propertyName )
    {
      System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;

      if( handler == null )
        return;

      handler( this, new System.ComponentModel.PropertyChangedEventArgs( propertyName ) );
    }
    #endregion

    #region IWeakEventListener Members

    /// <summary>
    /// The explicit interface implementation routes to a virtual method so that subclasses can
    /// handle extra managers.
    /// </summary>
    bool System.Windows.IWeakEventListener.ReceiveWeakEvent( System.Type managerType, object sender, System.EventArgs e )
    {
      return this.OnReceiveWeakEvent( managerType, sender, e );
    }

    /// <summary>
    /// This returns true for the two managers that this control subscribes to and false for any
    /// other, as the IWeakEventListener contract expects.
    /// </summary>
    protected virtual bool OnReceiveWeakEvent( System.Type managerType, object sender, System.EventArgs e )
    {
      if( typeof( System.ComponentModel.PropertyChangedEventManager ) == managerType )
      {
        System.ComponentModel.PropertyChangedEventArgs changedArgs = ( System.ComponentModel.PropertyChangedEventArgs )e;

        // Events from a context that is no longer the current one are ignored, but they still
        // count as handled.
        if( sender == ColumnFilterControl.GetColumnFilterContext( this ) )
        {
          this.OnColumnFilterContextPropertyChanged( sender, changedArgs );
        }
      }
      else if( typeof( ViewChangedEventManager ) == managerType )
      {
        // A view change on the grid only affects the default style key, which is recomputed from
        // the current grid.
        this.UpdateDefaultStyleKey( this.DataGridControl );
      }
      else
      {
        return false;
      }

      return true;
    }
    #endregion

    /// <summary>
    /// This is the template part, which is null before the template is applied or when the template
    /// lacks it. Every auto-filter command path checks it for null.
    /// </summary>
    private AutoFilterControl m_autoFilterControl;
  }
}
