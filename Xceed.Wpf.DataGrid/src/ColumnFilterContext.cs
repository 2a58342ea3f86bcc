/*
 * Tracks the filtering state of one grid column. Given a DataGridContext and a Column, it resolves
 * the collection view, the column's item property, its FilterCriterion and its list of automatic
 * filter values. From these it derives read-only flags for whether auto or advanced filtering is
 * enabled and whether a filter is active. Changes cascade through property-changed callbacks:
 * DataGridContext drives Column coercion and CollectionView, these drive ItemProperty, and
 * ItemProperty drives FilterCriterion and AutoFilterValues, each recomputing the flags that feed
 * HasFilter. Weak event subscriptions rerun the same updates when the observed objects change
 * outside this class.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Data;
using System.ComponentModel;
using Xceed.Wpf.DataGrid.FilterCriteria;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
  /// <summary>
  /// Every dependency property change on this object is also raised as
  /// INotifyPropertyChanged.PropertyChanged under the property's name. All subscriptions to the
  /// column, item property, view, context, column collection and value list go through WPF weak
  /// event managers, so those sources hold no strong handler reference to this context.
  /// </summary>
  public class ColumnFilterContext : DependencyObject, INotifyPropertyChanged, IWeakEventListener
  {
    // Properties
    #region HasFilter Property

    private static readonly DependencyPropertyKey HasFilterPropertyKey =
      DependencyProperty.RegisterReadOnly(
        "HasFilter",
        typeof( bool ),
        typeof( ColumnFilterContext ),
        new PropertyMetadata(
          false,
          new PropertyChangedCallback( ColumnFilterContext.OnHasFilterChanged ) ) );

    public static readonly DependencyProperty HasFilterProperty = HasFilterPropertyKey.DependencyProperty;

    public bool HasFilter
    {
      get
      {
        return ( bool )this.GetValue( ColumnFilterContext.HasFilterProperty );
      }
    }

    /// <summary>
    /// Overridable hook with no behaviour here; HasFilter is not an input to any other derived
    /// value in this class.
    /// </summary>
    protected virtual void OnHasFilterChanged( bool oldValue, bool newValue )
    {
    }

    /// <summary>
    /// A filtering kind counts only while it is both enabled and has content. For example, with
    /// auto filtering enabled but an empty value list (HasAutoFilterValues false), and advanced
    /// filtering enabled with a criterion set, the result is true from the second term alone.
    /// </summary>
    protected virtual bool CalculateHasFilter()
    {
      return ( this.IsAutoFilteringEnabled && this.HasAutoFilterValues )
          || ( this.IsAdvancedFilteringEnabled && this.HasFilterCriterion );
    }   

    /// <summary>
    /// Static dispatchers like this one cast the sender and forward the old and new values to the
    /// virtual instance hook; every registered property with a callback uses the same pattern.
    /// </summary>
    private static void OnHasFilterChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ColumnFilterContext instance = sender as ColumnFilterContext;

      if( instance == null )
        return;

      instance.OnHasFilterChanged( ( bool )e.OldValue, ( bool )e.NewValue );
    }

    /// <summary>
    /// Called whenever one of the four inputs of CalculateHasFilter changes; assigning a value
    /// equal to the current one raises no change callback in WPF.
    /// </summary>
    private void UpdateHasFilter()
    {
      this.SetValue( ColumnFilterContext.HasFilterPropertyKey, this.CalculateHasFilter() );
    }

    #endregion

    #region HasAutoFilterValues Property

    /// <summary>
    /// Written only by UpdateHasAutoFilterValues.
    /// </summary>
    private static readonly DependencyPropertyKey HasAutoFilterValuesPropertyKey =
      DependencyProperty.RegisterReadOnly(
        "HasAutoFilterValues",
        typeof( bool ),
        typeof( ColumnFilterContext ),
        new PropertyMetadata(
          false,
          new PropertyChangedCallback( ColumnFilterContext.OnHasAutoFilterValuesChanged ) ) );

    public static readonly DependencyProperty HasAutoFilterValuesProperty =
      ColumnFilterContext.HasAutoFilterValuesPropertyKey.DependencyProperty;

    public bool HasAutoFilterValues
    {
      get
      {
        return ( bool )this.GetValue( ColumnFilterContext.HasAutoFilterValuesProperty );
      }
    }

    /// <summary>
    /// A change in the presence of values feeds straight into HasFilter.
    /// </summary>
    protected virtual void OnHasAutoFilterValuesChanged( bool oldValue, bool newValue )
    {
      this.UpdateHasFilter();
    }
    
    private static void OnHasAutoFilterValuesChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ColumnFilterContext instance = sender as ColumnFilterContext;

      if( instance == null )
        return;

      instance.OnHasAutoFilterValuesChanged( ( bool )e.OldValue, ( bool )e.NewValue );
    }

    /// <summary>
    /// Run when AutoFilterValues is replaced and also when the current list raises
    /// CollectionChanged, because a list's count can change while the reference stays the same.
    /// </summary>
    private void UpdateHasAutoFilterValues()
    {
      this.SetValue( ColumnFilterContext.HasAutoFilterValuesPropertyKey, this.CalculateHasAutoFilterValues() );
    }

    /// <summary>
    /// A null list and an empty list both give false. For example, a list of zero items yields
    /// false here while IsAutoFilteringEnabled can still be true, since that only requires a
    /// non-null list.
    /// </summary>
    private bool CalculateHasAutoFilterValues()
    {
      IList autoFilterValues = this.AutoFilterValues;
      return ( autoFilterValues != null ) && ( autoFilterValues.Count > 0 );
    }

    #endregion

    #region HasFilterCriterion Property

    /// <summary>
    /// Written only by UpdateHasFilterCriterion, which runs from OnFilterCriterionChanged.
    /// </summary>
    private static readonly DependencyPropertyKey HasFilterCriterionPropertyKey =
      DependencyProperty.RegisterReadOnly(
        "HasFilterCriterion",
        typeof( bool ),
        typeof( ColumnFilterContext ),
        new PropertyMetadata(
          false,
          new PropertyChangedCallback( ColumnFilterContext.OnHasFilterCriterionChanged ) ) );

    public static readonly DependencyProperty HasFilterCriterionProperty =
      ColumnFilterContext.HasFilterCriterionPropertyKey.DependencyProperty;

    public bool HasFilterCriterion
    {
      get
      {
        return ( bool )this.GetValue( ColumnFilterContext.HasFilterCriterionProperty );
      }
    }

    protected virtual void OnHasFilterCriterionChanged( bool oldValue, bool newValue )
    {
      this.UpdateHasFilter();
    }

    private static void OnHasFilterCriterionChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ColumnFilterContext instance = sender as ColumnFilterContext;

      if( instance == null )
        return;

      instance.OnHasFilterCriterionChanged( ( bool )e.OldValue, ( bool )e.NewValue );
    }

    private void UpdateHasFilterCriterion()
    {
      this.SetValue( ColumnFilterContext.HasFilterCriterionPropertyKey, this.CalculateHasFilterCriterion() );
    }

    /// <summary>
    /// Requires both a resolved item property and a criterion; a criterion assigned while
    /// ItemProperty is null still leaves this false.
    /// </summary>
    private bool CalculateHasFilterCriterion()
    {
      return ( this.ItemProperty != null ) && ( this.FilterCriterion != null );
    }

    #endregion

    #region AllowAutoFilter Property

    /// <summary>
    /// Control-level switch, default true; a change re-evaluates IsAutoFilteringEnabled, where this
    /// is the first check in CalculateCanAutoFilter.
    /// </summary>
    public static readonly DependencyProperty AllowAutoFilterProperty =
      DependencyProperty.Register(
        "AllowAutoFilter",
        typeof( bool ),
        typeof( ColumnFilterContext ),
        new UIPropertyMetadata( true, new PropertyChangedCallback( ColumnFilterContext.OnAllowAutoFilterChanged ) ) );

    public bool AllowAutoFilter
    {
      get
      {
        return ( bool )this.GetValue( ColumnFilterContext.AllowAutoFilterProperty );
      }
      set
      {
        this.SetValue( ColumnFilterContext.AllowAutoFilterProperty, value );
      }
    }

    protected virtual void OnAllowAutoFilterChanged( bool oldValue, bool newValue )
    {
      this.UpdateIsAutoFilteringEnabled();
    }

    private static void OnAllowAutoFilterChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ColumnFilterContext instance = sender as ColumnFilterContext;

      if( instance == null )
        return;

      instance.OnAllowAutoFilterChanged( ( bool )e.OldValue, ( bool )e.NewValue );
    }

    #endregion

    #region AllowAdvancedFilter Property

    /// <summary>
    /// Control-level switch, default true; a change re-evaluates IsAdvancedFilteringEnabled, where
    /// this is the first check in CalculateCanAdvancedFilter.
    /// </summary>
    public static readonly DependencyProperty AllowAdvancedFilterProperty =
      DependencyProperty.Register(
        "AllowAdvancedFilter",
        typeof( bool ),
        typeof( ColumnFilterContext ),
        new UIPropertyMetadata( true, new PropertyChangedCallback( ColumnFilterContext.OnAllowAdvancedFilterChanged ) ) );

    public bool AllowAdvancedFilter
    {
      get
      {
        return ( bool )this.GetValue( ColumnFilterContext.AllowAdvancedFilterProperty );
      }
      set
      {
        this.SetValue( ColumnFilterContext.AllowAdvancedFilterProperty, value );
      }
    }

    protected virtual void OnAllowAdvancedFilterChanged( bool oldValue, bool newValue )
    {
      this.UpdateIsAdvancedFilteringEnabled();
    }

    private static void OnAllowAdvancedFilterChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ColumnFilterContext instance = sender as ColumnFilterContext;

      if( instance == null )
        return;

      instance.OnAllowAdvancedFilterChanged( ( bool )e.OldValue, ( bool )e.NewValue );
    }

    #endregion

    #region IsAutoFilteringEnabled Property

    /// <summary>
    /// Derived from CalculateCanAutoFilter and recomputed on changes to AllowAutoFilter, Column,
    /// CollectionView and AutoFilterValues, and when the column's AllowAutoFilter or the view's
    /// AutoFilterMode reports a change.
    /// </summary>
    private static readonly DependencyPropertyKey IsAutoFilteringEnabledPropertyKey =
      DependencyProperty.RegisterReadOnly(
        "IsAutoFilteringEnabled",
        typeof( bool ),
        typeof( ColumnFilterContext ),
        new PropertyMetadata(
          false,
          new PropertyChangedCallback( ColumnFilterContext.OnIsAutoFilteringEnabledChanged ) ) );

    public static readonly DependencyProperty IsAutoFilteringEnabledProperty =
      ColumnFilterContext.IsAutoFilteringEnabledPropertyKey.DependencyProperty;

    public bool IsAutoFilteringEnabled
    {
      get
      {
        return ( bool )this.GetValue( ColumnFilterContext.IsAutoFilteringEnabledProperty );
      }
    }

    protected virtual void OnIsAutoFilteringEnabledChanged( bool oldValue, bool newValue )
    {
      this.UpdateHasFilter();
    }

    /// <summary>
    /// Checks run from the outermost switch inward and stop at the first failure: the control flag,
    /// the grid-level AutoFilterMode, the column flag, and then a non-null AutoFilterValues list.
    /// An empty list still passes; emptiness is reported separately by HasAutoFilterValues.
    /// </summary>
    protected virtual bool CalculateCanAutoFilter()
    {
      // AllowAutoFilter ( control-level )
      if( !this.AllowAutoFilter )
        return false;

      DataGridCollectionViewBase collectionView = this.CollectionView;

      // AutoFilterMode ( datagrid-level )
      if( collectionView == null || collectionView.AutoFilterMode == AutoFilterMode.None )
        return false;

      ColumnBase column = this.Column;

      // AllowAutoFilter ( column-level )
      if( column == null || !column.AllowAutoFilter )
        return false;

      // HasAutoFilterValues ( no valid values )
      IList autoFilterValues = this.AutoFilterValues;
      if( autoFilterValues == null )
        return false;

      return true;
    }

    private static void OnIsAutoFilteringEnabledChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ColumnFilterContext instance = sender as ColumnFilterContext;

      if( instance == null )
        return;

      instance.OnIsAutoFilteringEnabledChanged( ( bool )e.OldValue, ( bool )e.NewValue );
    }

    private void UpdateIsAutoFilteringEnabled()
    {
      this.SetValue( ColumnFilterContext.IsAutoFilteringEnabledPropertyKey, this.CalculateCanAutoFilter() );
    }

    #endregion

    #region IsAdvancedFilteringEnabled Property

    /// <summary>
    /// Recomputed on changes to AllowAdvancedFilter, Column, CollectionView and ItemProperty, and
    /// when the column's AllowAdvancedFilter or the view's FilterCriteriaMode reports a change.
    /// </summary>
    private static readonly DependencyPropertyKey IsAdvancedFilteringEnabledPropertyKey =
      DependencyProperty.RegisterReadOnly(
        "IsAdvancedFilteringEnabled",
        typeof( bool ),
        typeof( ColumnFilterContext ),
        new PropertyMetadata(
          false,
          new PropertyChangedCallback( ColumnFilterContext.OnIsAdvancedFilteringEnabledChanged ) ) );

    public static readonly DependencyProperty IsAdvancedFilteringEnabledProperty =
      ColumnFilterContext.IsAdvancedFilteringEnabledPropertyKey.DependencyProperty;

    public bool IsAdvancedFilteringEnabled
    {
      get
      {
        return ( bool )this.GetValue( ColumnFilterContext.IsAdvancedFilteringEnabledProperty );
      }
    }

    protected virtual void OnIsAdvancedFilteringEnabledChanged( bool oldValue, bool newValue )
    {
      this.UpdateHasFilter();
    }

    /// <summary>
    /// Same chain as CalculateCanAutoFilter, with FilterCriteriaMode at grid level and a resolved
    /// ItemProperty as the last requirement; the criterion itself need not be set.
    /// </summary>
    protected virtual bool CalculateCanAdvancedFilter()
    {
      // AllowAdvancedFilter ( control-level )
      if( !this.AllowAdvancedFilter )
        return false;

      DataGridCollectionViewBase collectionView = this.CollectionView;

      // FilterCriteriaMode ( datagrid-level )
      if( collectionView == null || collectionView.FilterCriteriaMode == FilterCriteriaMode.None )
        return false;

      ColumnBase column = this.Column;

      // AllowAdvancedFilter ( column-level )
      if( column == null || !column.AllowAdvancedFilter )
        return false;

      // HasFilterCriterion ( no valid ItemProperty )
      DataGridItemPropertyBase itemProperty = this.ItemProperty;
      if( itemProperty == null )
        return false;

      return true;
    }

    private static void OnIsAdvancedFilteringEnabledChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ColumnFilterContext instance = sender as ColumnFilterContext;

      if( instance == null )
        return;

      instance.OnIsAdvancedFilteringEnabledChanged( ( bool )e.OldValue, ( bool )e.NewValue );
    }

    private void UpdateIsAdvancedFilteringEnabled()
    {
      this.SetValue( ColumnFilterContext.IsAdvancedFilteringEnabledPropertyKey, this.CalculateCanAdvancedFilter() );
    }

    #endregion

    #region Column Property

    /// <summary>
    /// Coerced by CoerceColumn, so the effective value is null unless the column belongs to the
    /// current DataGridContext's Columns.
    /// </summary>
    public static readonly DependencyProperty ColumnProperty =
      DependencyProperty.Register(
        "Column",
        typeof( ColumnBase ),
        typeof( ColumnFilterContext ),
        new PropertyMetadata(
          null,
          new PropertyChangedCallback( ColumnFilterContext.OnColumnChanged ),
          new CoerceValueCallback( ColumnFilterContext.CoerceColumn ) ) );

    public ColumnBase Column
    {
      get
      {
        return ( ColumnBase )this.GetValue( ColumnFilterContext.ColumnProperty );
      }
      set
      {
        this.SetValue( ColumnFilterContext.ColumnProperty, value );
      }
    }

    /// <summary>
    /// Moves the weak PropertyChanged subscription from the old column to the new one; the empty
    /// name subscribes to all of the column's properties. The enabled flags are recomputed first.
    /// ItemProperty is then resolved before AutoFilterValues, so the latter reads the item property
    /// for the new column. The explicit UpdateAutoFilterValues call also covers the case where
    /// ItemProperty keeps the same value and therefore raises no callback of its own.
    /// </summary>
    protected virtual void OnColumnChanged( ColumnBase oldValue, ColumnBase newValue )
    {
      if( oldValue != null )
      {
        PropertyChangedEventManager.RemoveListener( oldValue, this, string.Empty );
      }

      if( newValue != null )
      {
        PropertyChangedEventManager.AddListener( newValue, this, string.Empty );
      }

      this.UpdateIsAutoFilteringEnabled();
      this.UpdateIsAdvancedFilteringEnabled();
      this.UpdateItemProperty( this.CollectionView, newValue );
      this.UpdateAutoFilterValues( this.CollectionView, this.ItemProperty, newValue );
    }

    private static void OnColumnChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ColumnFilterContext instance = sender as ColumnFilterContext;

      if( instance == null )
        return;

      instance.OnColumnChanged( ( ColumnBase )e.OldValue, ( ColumnBase )e.NewValue );
    }

    /// <summary>
    /// A null column, or a sender that is not a ColumnFilterContext, passes through unchanged.
    /// Otherwise the column survives only if a DataGridContext is set and its Columns contains it;
    /// with no context, any column coerces to null. WPF keeps the base value, so a column dropped
    /// here comes back when CoerceValue runs again after it is re-added, which happens on every
    /// Columns change.
    /// </summary>
    private static object CoerceColumn( DependencyObject sender, object baseValue )
    {
      ColumnFilterContext context = sender as ColumnFilterContext;
      ColumnBase column = baseValue as ColumnBase;

      if( ( context == null ) || ( column == null ) )
        return baseValue;

      DataGridContext dataGridContext = context.DataGridContext;
      if( dataGridContext == null )
        return null;

      ColumnCollection columns = dataGridContext.Columns;
      if( ( columns == null ) || ( !columns.Contains( column ) ) )
        return null;

      return baseValue;
    }

    #endregion

    #region DataGridContext Property

    /// <summary>
    /// Root input: setting it re-coerces Column, resolves CollectionView from the context's Items
    /// and reads AdvancedFilterMode.
    /// </summary>
    public static readonly DependencyProperty DataGridContextProperty =
      DependencyProperty.Register(
        "DataGridContext",
        typeof( DataGridContext ),
        typeof( ColumnFilterContext ),
        new PropertyMetadata(
          null,
          new PropertyChangedCallback( ColumnFilterContext.OnDataGridContextChanged ) ) );

    public DataGridContext DataGridContext
    {
      get
      {
        return ( DataGridContext )this.GetValue( ColumnFilterContext.DataGridContextProperty );
      }
      set
      {
        this.SetValue( ColumnFilterContext.DataGridContextProperty, value );
      }
    }

    /// <summary>
    /// Listeners on the old context's Columns, control and the context itself are removed before
    /// the new ones are added. Column is re-coerced first, which sets it to null if it is not part
    /// of the new context's Columns. CollectionView is then taken from the new context, and its
    /// change callback re-resolves ItemProperty and AutoFilterValues.
    /// </summary>
    protected virtual void OnDataGridContextChanged( DataGridContext oldValue, DataGridContext newValue )
    {
      if( oldValue != null )
      {
        CollectionChangedEventManager.RemoveListener( oldValue.Columns, this );
        ItemsSourceChangeCompletedEventManager.RemoveListener( oldValue.DataGridControl, this );
        PropertyChangedEventManager.RemoveListener( oldValue, this, string.Empty );
      }

      if( newValue != null )
      {
        CollectionChangedEventManager.AddListener( newValue.Columns, this );
        ItemsSourceChangeCompletedEventManager.AddListener( newValue.DataGridControl, this );
        PropertyChangedEventManager.AddListener( newValue, this, string.Empty );
      }

      this.CoerceValue( ColumnFilterContext.ColumnProperty );
      this.UpdateCollectionView( newValue );
      this.UpdateAdvancedFilterMode();
    }

    private static void OnDataGridContextChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ColumnFilterContext instance = sender as ColumnFilterContext;

      if( instance == null )
        return;

      instance.OnDataGridContextChanged( ( DataGridContext )e.OldValue, ( DataGridContext )e.NewValue );
    }

    #endregion

    #region ItemProperty Property

    /// <summary>
    /// Resolved in UpdateItemProperty from the collection view's item properties by the column's
    /// FieldName. It is null when there is no view, no column or an empty field name.
    /// </summary>
    private static readonly DependencyPropertyKey ItemPropertyPropertyKey =
      DependencyProperty.RegisterReadOnly(
        "ItemProperty",
        typeof( DataGridItemPropertyBase ),
        typeof( ColumnFilterContext ),
        new PropertyMetadata(
          null,
          new PropertyChangedCallback( ColumnFilterContext.OnItemPropertyChanged ) ) );

    public static readonly DependencyProperty ItemPropertyProperty =
      ColumnFilterContext.ItemPropertyPropertyKey.DependencyProperty;

    public DataGridItemPropertyBase ItemProperty
    {
      get
      {
        return ( DataGridItemPropertyBase )this.GetValue( ColumnFilterContext.ItemPropertyProperty );
      }
      private set
      {
        this.SetValue( ColumnFilterContext.ItemPropertyPropertyKey, value );
      }
    }

    /// <summary>
    /// Besides moving the weak subscription, it recomputes IsAdvancedFilteringEnabled, which
    /// requires an item property. It then copies the new item property's FilterCriterion into this
    /// context (null when there is none) and re-resolves AutoFilterValues, which depends on the
    /// item property's CalculateDistinctValues.
    /// </summary>
    protected virtual void OnItemPropertyChanged( DataGridItemPropertyBase oldValue, DataGridItemPropertyBase newValue )
    {
      if( oldValue != null )
      {
        PropertyChangedEventManager.RemoveListener( oldValue, this, string.Empty );
      }

      if( newValue != null )
      {
        PropertyChangedEventManager.AddListener( newValue, this, string.Empty );
      }

      this.UpdateIsAdvancedFilteringEnabled();
      this.UpdateFilterCriterion( newValue );
      this.UpdateAutoFilterValues( this.CollectionView, newValue, this.Column );
    }

    private static void OnItemPropertyChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ColumnFilterContext instance = sender as ColumnFilterContext;

      if( instance == null )
        return;

      instance.OnItemPropertyChanged( ( DataGridItemPropertyBase )e.OldValue, ( DataGridItemPropertyBase )e.NewValue );
    }

    #endregion

    #region FilterCriterion Property

    /// <summary>
    /// Binds two-way by default, so an editor bound to it can write a criterion back, which
    /// OnFilterCriterionChanged then pushes into the item property.
    /// </summary>
    public static readonly DependencyProperty FilterCriterionProperty =
      DependencyProperty.Register(
        "FilterCriterion",
        typeof( FilterCriterion ),
        typeof( ColumnFilterContext ),
        new FrameworkPropertyMetadata(
          null,
          FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
          new PropertyChangedCallback( ColumnFilterContext.OnFilterCriterionChanged ) ) );

    public FilterCriterion FilterCriterion
    {
      get
      {
        return ( FilterCriterion )this.GetValue( ColumnFilterContext.FilterCriterionProperty );
      }
      set
      {
        this.SetValue( ColumnFilterContext.FilterCriterionProperty, value );
      }
    }

    /// <summary>
    /// The criterion is written through to the current item property before HasFilterCriterion is
    /// refreshed. If the item property reports that change back, UpdateFilterCriterion assigns the
    /// same object again, and WPF raises no callback for an equal value, so the exchange ends
    /// there.
    /// </summary>
    protected virtual void OnFilterCriterionChanged( FilterCriterion oldValue, FilterCriterion newValue )
    {
      DataGridItemPropertyBase itemProperty = this.ItemProperty;
      if( itemProperty != null )
      {
        itemProperty.FilterCriterion = newValue;
      }

      this.UpdateHasFilterCriterion();
    }

    private static void OnFilterCriterionChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ColumnFilterContext instance = sender as ColumnFilterContext;

      if( instance == null )
        return;

      instance.OnFilterCriterionChanged( ( FilterCriterion )e.OldValue, ( FilterCriterion )e.NewValue );
    }

    #endregion

    #region CollectionView Property

    /// <summary>
    /// Written only by UpdateCollectionView, from the DataGridContext's Items.
    /// </summary>
    private static readonly DependencyPropertyKey CollectionViewPropertyKey =
      DependencyProperty.RegisterReadOnly(
        "CollectionView",
        typeof( DataGridCollectionViewBase ),
        typeof( ColumnFilterContext ),
        new PropertyMetadata(
          null,
          new PropertyChangedCallback( ColumnFilterContext.OnCollectionViewChanged ) ) );

    public static readonly DependencyProperty CollectionViewProperty =
      ColumnFilterContext.CollectionViewPropertyKey.DependencyProperty;

    public DataGridCollectionViewBase CollectionView
    {
      get
      {
        return ( DataGridCollectionViewBase )this.GetValue( ColumnFilterContext.CollectionViewProperty );
      }
      private set
      {
        this.SetValue( ColumnFilterContext.CollectionViewPropertyKey, value );
      }
    }

    /// <summary>
    /// Same order as OnColumnChanged: the enabled flags first, then ItemProperty for the current
    /// column, then AutoFilterValues using the item property just resolved.
    /// </summary>
    protected virtual void OnCollectionViewChanged( DataGridCollectionViewBase oldValue, DataGridCollectionViewBase newValue )
    {
      if( oldValue != null )
      {
        PropertyChangedEventManager.RemoveListener( oldValue, this, string.Empty );
      }

      if( newValue != null )
      {
        PropertyChangedEventManager.AddListener( newValue, this, string.Empty );
      }

      this.UpdateIsAutoFilteringEnabled();
      this.UpdateIsAdvancedFilteringEnabled();
      this.UpdateItemProperty( newValue, this.Column );
      this.UpdateAutoFilterValues( newValue, this.ItemProperty, this.Column );
    }

    private static void OnCollectionViewChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ColumnFilterContext instance = sender as ColumnFilterContext;

      if( instance == null )
        return;

      instance.OnCollectionViewChanged( ( DataGridCollectionViewBase )e.OldValue, ( DataGridCollectionViewBase )e.NewValue );
    }

    #endregion

    #region AutoFilterValues Property

    /// <summary>
    /// Set to the collection view's list for this column's field name, or null when no such list
    /// exists or the item property does not calculate distinct values.
    /// </summary>
    private static readonly DependencyPropertyKey AutoFilterValuesPropertyKey =
      DependencyProperty.RegisterReadOnly(
        "AutoFilterValues",
        typeof( IList ),
        typeof( ColumnFilterContext ),
        new PropertyMetadata(
          null,
          new PropertyChangedCallback( ColumnFilterContext.OnAutoFilterValuesChanged ) ) );

    public static readonly DependencyProperty AutoFilterValuesProperty =
      ColumnFilterContext.AutoFilterValuesPropertyKey.DependencyProperty;

    public IList AutoFilterValues
    {
      get
      {
        return ( IList )this.GetValue( ColumnFilterContext.AutoFilterValuesProperty );
      }
      private set
      {
        this.SetValue( ColumnFilterContext.AutoFilterValuesPropertyKey, value );
      }
    }

    /// <summary>
    /// The CollectionChanged subscription moves only between lists that implement
    /// INotifyCollectionChanged. IsAutoFilteringEnabled is updated because it requires a non-null
    /// list, and HasAutoFilterValues because it depends on the new list's count.
    /// </summary>
    protected virtual void OnAutoFilterValuesChanged( IList oldValue, IList newValue )
    {
      {
        INotifyCollectionChanged incc = oldValue as INotifyCollectionChanged;

        if( incc != null )
        {
          CollectionChangedEventManager.RemoveListener( incc, this );
        }
      }

      {
        INotifyCollectionChanged incc = newValue as INotifyCollectionChanged;

        if( incc != null )
        {
          CollectionChangedEventManager.AddListener( incc, this );
        }
      }

      this.UpdateIsAutoFilteringEnabled();
      this.UpdateHasAutoFilterValues();
    }

    private static void OnAutoFilterValuesChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ColumnFilterContext instance = sender as ColumnFilterContext;

      if( instance == null )
        return;

      instance.OnAutoFilterValuesChanged( ( IList )e.OldValue, ( IList )e.NewValue );
    }

    #endregion

    #region AdvancedFilterMode Property

    /// <summary>
    /// Has no change callback; UpdateAdvancedFilterMode is its only writer.
    /// </summary>
    private static readonly DependencyPropertyKey AdvancedFilterModePropertyKey =
      DependencyProperty.RegisterReadOnly(
        "AdvancedFilterMode",
        typeof( AdvancedFilterMode ),
        typeof( ColumnFilterControlToggleButton ),
        new PropertyMetadata( AdvancedFilterMode.None ) );

    internal static readonly DependencyProperty AdvancedFilterModeProperty = ColumnFilterContext.AdvancedFilterModePropertyKey.DependencyProperty;

    internal AdvancedFilterMode AdvancedFilterMode
    {
      get
      {
        return ( AdvancedFilterMode )this.GetValue( ColumnFilterContext.AdvancedFilterModeProperty );
      }
      private set
      {
        this.SetValue( ColumnFilterContext.AdvancedFilterModePropertyKey, value );
      }
    }

    #endregion

    // Methods
    protected override void OnPropertyChanged( DependencyPropertyChangedEventArgs e )
    {
      // WPF's own handling runs first. The change is then forwarded to the INotifyPropertyChanged
      // event under the registered property name, for every dependency property of this object,
      // including the read-only derived ones.
      base.OnPropertyChanged( e );
      this.OnPropertyChanged( e.Property.Name );
    }

    /// <summary>
    /// Returns the context's Items view when it is itself a DataGridCollectionViewBase, otherwise
    /// that view's SourceCollection if that is one. It returns null when there is no context, no
    /// Items, or neither object is of that type.
    /// </summary>
    static private DataGridCollectionViewBase GetCollectionView( DataGridContext dataGridContext )
    {
      CollectionView view = ( ( dataGridContext != null ) ? dataGridContext.Items : null );

      if( view == null )
        return null;

      DataGridCollectionViewBase collectionView = ( view as DataGridCollectionViewBase );

      if( collectionView == null )
      {
        collectionView = ( view.SourceCollection as DataGridCollectionViewBase );
      }

      return collectionView;
    }

    /// <summary>
    /// Also rerun on ItemsSourceChangeCompleted, because after the items source changes the Items
    /// view can be backed by a different collection view.
    /// </summary>
    private void UpdateCollectionView( DataGridContext dataGridContext )
    {
      this.CollectionView = ColumnFilterContext.GetCollectionView( dataGridContext );
    }

    /// <summary>
    /// Requires a view and a non-empty FieldName; the lookup by field name is done by
    /// ItemsSourceHelper.GetItemPropertyFromProperty. Assigning the result triggers
    /// OnItemPropertyChanged only when it differs from the current value.
    /// </summary>
    private void UpdateItemProperty( DataGridCollectionViewBase collectionView, ColumnBase column )
    {
      string fieldName = ( column != null ) ? column.FieldName : null;
      DataGridItemPropertyCollection itemProperties = ( ( collectionView != null ) && ( !String.IsNullOrEmpty( fieldName ) ) ) ? collectionView.ItemProperties : null;
      DataGridItemPropertyBase itemProperty = ( itemProperties != null ) ? ItemsSourceHelper.GetItemPropertyFromProperty( itemProperties, fieldName ) : null;

      this.ItemProperty = itemProperty;
    }

    /// <summary>
    /// A null item property clears the criterion, which leaves HasFilterCriterion false.
    /// </summary>
    private void UpdateFilterCriterion( DataGridItemPropertyBase itemProperty )
    {
      this.FilterCriterion = ( itemProperty != null ) ? itemProperty.FilterCriterion : null;
    }

    /// <summary>
    /// Four conditions must hold, checked left to right: the view exposes its per-field
    /// AutoFilterValues dictionary, the column has a field name, the item property calculates
    /// distinct values, and the dictionary holds an entry for that name. For example, if
    /// CalculateDistinctValues is false the dictionary is not consulted, AutoFilterValues becomes
    /// null, and IsAutoFilteringEnabled turns false in turn.
    /// </summary>
    private void UpdateAutoFilterValues( DataGridCollectionViewBase collectionView, DataGridItemPropertyBase itemProperty, ColumnBase column )
    {
      string fieldName = ( column != null ) ? column.FieldName : null;
      var autoFilterValuesByFieldName = ( collectionView != null ) ? collectionView.AutoFilterValues : null;
      IList autoFilterValues = null;

      if( ( autoFilterValuesByFieldName != null ) && ( fieldName != null ) && ( this.CanCalculateDistinctValues( itemProperty ) ) && autoFilterValuesByFieldName.TryGetValue( fieldName, out autoFilterValues ) )
      {
        this.AutoFilterValues = autoFilterValues;
      }
      else
      {
        this.AutoFilterValues = null;
      }
    }

    /// <summary>
    /// Outside a DataGridContext the mode falls back to None.
    /// </summary>
    private void UpdateAdvancedFilterMode()
    {
      var dataGridContext = this.DataGridContext;

      if( dataGridContext != null )
      {
        this.AdvancedFilterMode = UIViewBase.GetAdvancedFilterMode( dataGridContext );
      }
      else
      {
        this.AdvancedFilterMode = AdvancedFilterMode.None;
      }
    }

    /// <summary>
    /// A null item property counts as not calculating distinct values.
    /// </summary>
    private bool CanCalculateDistinctValues( DataGridItemPropertyBase itemProperty )
    {
      return ( itemProperty != null ) && ( itemProperty.CalculateDistinctValues );
    }

    /// <summary>
    /// A null or empty property name means any property may have changed, so both flags are
    /// recomputed; otherwise only the flag matching the changed column property is.
    /// </summary>
    private void OnColumnPropertyChanged( object sender, PropertyChangedEventArgs e )
    {
      string propertyName = e.PropertyName;

      if( String.IsNullOrEmpty( propertyName ) || ( propertyName == Xceed.Wpf.DataGrid.Column.AllowAutoFilterPropertyName ) )
      {
        this.UpdateIsAutoFilteringEnabled();
      }

      if( String.IsNullOrEmpty( propertyName ) || ( propertyName == Xceed.Wpf.DataGrid.Column.AllowAdvancedFilterPropertyName ) )
      {
        this.UpdateIsAdvancedFilteringEnabled();
      }
    }

    /// <summary>
    /// The cast relies on OnReceiveWeakEvent calling this only when sender is the current
    /// ItemProperty. A FilterCriterion change is copied back into this context, and a
    /// CalculateDistinctValues change re-resolves AutoFilterValues; an empty name does both.
    /// </summary>
    private void OnItemPropertyPropertyChanged( object sender, PropertyChangedEventArgs e )
    {
      DataGridItemPropertyBase itemProperty = ( DataGridItemPropertyBase )sender;
      string propertyName = e.PropertyName;

      if( String.IsNullOrEmpty( propertyName ) || ( propertyName == DataGridItemPropertyBase.FilterCriterionPropertyName ) )
      {
        this.UpdateFilterCriterion( itemProperty );
      }

      if( String.IsNullOrEmpty( propertyName ) || ( propertyName == DataGridItemPropertyBase.CalculateDistinctValuesPropertyName ) )
      {
        this.UpdateAutoFilterValues( this.CollectionView, itemProperty, this.Column );
      }
    }

    /// <summary>
    /// Maps the view's AutoFilterMode and FilterCriteriaMode to the matching enabled flag; an empty
    /// name refreshes both.
    /// </summary>
    private void OnCollectionViewPropertyChanged( object sender, PropertyChangedEventArgs e )
    {
      string propertyName = e.PropertyName;

      if( String.IsNullOrEmpty( propertyName ) || ( propertyName == DataGridCollectionViewBase.AutoFilterModePropertyName ) )
      {
        this.UpdateIsAutoFilteringEnabled();
      }

      if( String.IsNullOrEmpty( propertyName ) || ( propertyName == DataGridCollectionViewBase.FilterCriteriaModePropertyName ) )
      {
        this.UpdateIsAdvancedFilteringEnabled();
      }
    }

    /// <summary>
    /// Only the AdvancedFilterMode change matters here; it is matched by the registered name of
    /// UIViewBase.AdvancedFilterModeProperty.
    /// </summary>
    private void OnDataGridContextPropertyChanged( object sender, PropertyChangedEventArgs e )
    {
      string propertyName = e.PropertyName;

      if( String.IsNullOrEmpty( propertyName ) || ( propertyName == UIViewBase.AdvancedFilterModeProperty.Name ) )
      {
        this.UpdateAdvancedFilterMode();
      }
    }

    #region INotifyPropertyChanged members

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raised synchronously for each dependency property change through the override above.
    /// </summary>
    protected virtual void OnPropertyChanged( string propertyName )
    {
      if( this.PropertyChanged != null )
        this.PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
    }

    #endregion

    #region IWeakEventListener members

    /// <summary>
    /// The explicit implementation delegates to the virtual OnReceiveWeakEvent, so derived classes
    /// can extend the handling.
    /// </summary>
    bool IWeakEventListener.ReceiveWeakEvent( Type managerType, object sender, EventArgs e )
    {
      return this.OnReceiveWeakEvent( managerType, sender, e );
    }

    /// <summary>
    /// Dispatches by manager type, then by comparing the sender with the objects currently held. An
    /// event from an object no longer held, such as a replaced column, is therefore reported as
    /// handled but changes nothing. Unknown manager types return false, telling the manager the
    /// event was not handled.
    /// </summary>
    protected virtual bool OnReceiveWeakEvent( Type managerType, object sender, EventArgs e )
    {
      if( managerType == typeof( PropertyChangedEventManager ) )
      {
        PropertyChangedEventArgs args = ( PropertyChangedEventArgs )e;

        if( this.Column == sender )
        {
          this.OnColumnPropertyChanged( sender, args );
        }
        else if( this.ItemProperty == sender )
        {
          this.OnItemPropertyPropertyChanged( sender, args );
        }
        else if( this.CollectionView == sender )
        {
          this.OnCollectionViewPropertyChanged( sender, args );
        }
        else if( this.DataGridContext == sender )
        {
          this.OnDataGridContextPropertyChanged( sender, args );
        }
      }
      else if( managerType == typeof( CollectionChangedEventManager ) )
      {
        DataGridContext dataGridContext = this.DataGridContext;

        // The Columns collection is checked first. Adding or removing a column re-runs
        // CoerceColumn, which drops Column when it leaves the grid and restores it when it is
        // added back.
        if( ( dataGridContext != null ) && ( dataGridContext.Columns == sender ) )
        {
          this.CoerceValue( ColumnFilterContext.ColumnProperty );
        }
        else if( sender == this.AutoFilterValues )
        {
          this.UpdateHasAutoFilterValues();
        }
      }
      else if( managerType == typeof( ItemsSourceChangeCompletedEventManager ) )
      {
        // The new items source may bring a new collection view; re-resolving it cascades through
        // ItemProperty and AutoFilterValues.
        this.UpdateCollectionView( this.DataGridContext );
      }
      else
      {
        return false;
      }

      return true;
    }

    #endregion
  }
}
