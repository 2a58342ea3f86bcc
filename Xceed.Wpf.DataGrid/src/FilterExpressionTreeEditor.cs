/*
 * A WPF element that edits a filter criterion shown as at most two relational operands joined by
 * And or Or. Setting FilterCriterion fills three context objects (one for the logical operator,
 * one for each operand). On the next measure, EnsureTree loads the operator and operand templates
 * into four fixed child slots, with those contexts as their data contexts. Edits made through the
 * templates change the contexts, which raise PropertyChanged; weak-event listeners then rebuild a
 * criterion and write it back to FilterCriterion. Two guard objects stop each direction from
 * feeding back into the other. Column and DataType pick the value editor template and the list of
 * operators offered, and criteria that nest And/Or are replaced by a notification control.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Xceed.Utils.Collections;
using Xceed.Wpf.DataGrid.FilterCriteria;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
  public class FilterExpressionTreeEditor
    : FrameworkElement
    , INotifyPropertyChanged
    , IWeakEventListener
  {
    #region Private Types

    /// <summary>
    /// Enumerates the non-null slots of the editor's child array in index order. It holds the array
    /// itself rather than a copy, so it sees slot changes made while enumerating.
    /// </summary>
    private sealed class LogicalChildrenEnumerator : IEnumerator
    {
      internal LogicalChildrenEnumerator( FrameworkElement[] children )
      {
        m_children = children;
      }

      public object Current
      {
        get
        {
          return m_current;
        }
      }

      public bool MoveNext()
      {
        // Empty slots are skipped: with slots {A, null, C, null}, successive calls return A, then
        // C, then false.
        while( m_index < m_children.Length )
        {
          m_current = m_children[ m_index ];
          ++m_index;

          if( m_current != null )
            return true;
        }

        // Past the end, Current goes back to null, and every later call also returns false until
        // Reset.
        m_current = null;
        return false;
      }

      public void Reset()
      {
        m_index = 0;
        m_current = null;
      }

      private readonly FrameworkElement[] m_children;
      private int m_index;
      private FrameworkElement m_current;
    }

    /// <summary>
    /// Data context of the logical operator template. It carries the And/Or choice and the And/Or
    /// captions, and turns every dependency property change into a PropertyChanged event that the
    /// editor listens to.
    /// </summary>
    private sealed class LogicalOperatorContext 
      : DependencyObject
      , INotifyPropertyChanged
    {
      public FilterCriteriaMode FilterCriteriaMode
      {
        get
        {
          return ( FilterCriteriaMode )GetValue( FilterCriteriaModeProperty );
        }
        set
        {
          SetValue( FilterCriteriaModeProperty, value );
        }
      }

      /// <summary>
      /// Coercion keeps the mode to And or Or only; any other value, such as None, is turned into
      /// And.
      /// </summary>
      private static object CoerceFilterCriteriaMode( DependencyObject sender, object baseValue )
      {
        var context = sender as LogicalOperatorContext;
        if( context == null )
          return baseValue;

        switch( ( FilterCriteriaMode )baseValue )
        {
          case FilterCriteriaMode.And:
          case FilterCriteriaMode.Or:
            return baseValue;
          default:
            return FilterCriteriaMode.And;
        }
      }

      /// <summary>
      /// The default is And, and the property binds two-way by default, so a selector in the
      /// template writes the choice back without naming a binding mode.
      /// </summary>
      public static readonly DependencyProperty FilterCriteriaModeProperty = DependencyProperty.Register(
        "FilterCriteriaMode",
        typeof( FilterCriteriaMode ),
        typeof( LogicalOperatorContext ),
        new FrameworkPropertyMetadata(
          FilterCriteriaMode.And,
          FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
          null,
          CoerceFilterCriteriaMode ) );

      public object AndText
      {
        get
        {
          return GetValue( AndTextProperty );
        }
        set
        {
          SetValue( AndTextProperty, value );
        }
      }

      /// <summary>
      /// Shares the editor's AndText property through AddOwner; the constructor binds this copy to
      /// the editor's value, so the caption follows the editor.
      /// </summary>
      public static readonly DependencyProperty AndTextProperty = FilterExpressionTreeEditor.AndTextProperty.AddOwner( typeof( LogicalOperatorContext ) );

      public object OrText
      {
        get
        {
          return GetValue( OrTextProperty );
        }
        set
        {
          SetValue( OrTextProperty, value );
        }
      }

      public static readonly DependencyProperty OrTextProperty = FilterExpressionTreeEditor.OrTextProperty.AddOwner( typeof( LogicalOperatorContext ) );

      /// <summary>
      /// Raises PropertyChanged with the registered property name, which the editor compares
      /// against FilterCriteriaModeProperty.Name to decide whether to rebuild the criterion.
      /// </summary>
      protected override void OnPropertyChanged( DependencyPropertyChangedEventArgs e )
      {
        base.OnPropertyChanged( e );

        OnPropertyChanged( e.Property.Name );
      }

      public event PropertyChangedEventHandler PropertyChanged;

      private void OnPropertyChanged( string propertyName )
      {
        // The handler list is copied to a local first, so the null check and the call use the same
        // delegate even if a handler unsubscribes in between.
        var handlers = PropertyChanged;
        if( handlers == null )
          return;

        handlers( this, new PropertyChangedEventArgs( propertyName ) );
      }
    }

    /// <summary>
    /// Data context of one operand template: the chosen operator, the operators offered, the value
    /// typed by the user and the template used to edit that value. Each instance also raises
    /// PropertyChanged for its own changes.
    /// </summary>
    private sealed class OperandContext 
      : DependencyObject
      , INotifyPropertyChanged
    {
      public FilterExpressionOperatorDescription FilterOperator
      {
        get
        {
          return ( FilterExpressionOperatorDescription )GetValue( FilterOperatorProperty );
        }
        set
        {
          SetValue( FilterOperatorProperty, value );
        }
      }

      /// <summary>
      /// Binds two-way by default. A null operator, or the NullOperator entry whose OperatorType is
      /// null, makes this operand produce no criterion.
      /// </summary>
      public static readonly DependencyProperty FilterOperatorProperty = DependencyProperty.Register(
        "FilterOperator",
        typeof( FilterExpressionOperatorDescription ),
        typeof( OperandContext ),
        new FrameworkPropertyMetadata(
          null,
          FrameworkPropertyMetadataOptions.BindsTwoWayByDefault ) );

      public IList FilterOperators
      {
        get
        {
          return ( IList )GetValue( FilterOperatorsProperty );
        }
        set
        {
          SetValue( FilterOperatorsProperty, value );
        }
      }

      /// <summary>
      /// Both operand contexts receive the same read-only wrapper around the editor's operator
      /// collection, so a change to the offered operators appears in both.
      /// </summary>
      public static readonly DependencyProperty FilterOperatorsProperty = DependencyProperty.Register(
        "FilterOperators",
        typeof( IList ),
        typeof( OperandContext ),
        new PropertyMetadata( null ) );

      public object Value
      {
        get
        {
          return GetValue( ValueProperty );
        }
        set
        {
          SetValue( ValueProperty, value );
        }
      }

      /// <summary>
      /// Holds the operand's value. The matching OperandEditorContext binds its ContentBinding to
      /// this property, so a cell editor placed in the operand template reads and writes it.
      /// </summary>
      public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
        "Value",
        typeof( object ),
        typeof( OperandContext ),
        new PropertyMetadata( null ) );

      public DataTemplate ValueTemplate
      {
        get
        {
          return ( DataTemplate )GetValue( ValueTemplateProperty );
        }
        set
        {
          SetValue( ValueTemplateProperty, value );
        }
      }

      /// <summary>
      /// Shared with the editor's ValueTemplate through AddOwner, but set directly by
      /// UpdateEffectiveValueTemplate to the editor's ValueTemplate or, failing that, the column's
      /// edit template.
      /// </summary>
      public static readonly DependencyProperty ValueTemplateProperty = FilterExpressionTreeEditor.ValueTemplateProperty.AddOwner( typeof( OperandContext ) );

      /// <summary>
      /// Same forwarding as in the logical operator context: each dependency property change
      /// becomes a PropertyChanged event carrying the property's name.
      /// </summary>
      protected override void OnPropertyChanged( DependencyPropertyChangedEventArgs e )
      {
        base.OnPropertyChanged( e );

        OnPropertyChanged( e.Property.Name );
      }

      public event PropertyChangedEventHandler PropertyChanged;

      private void OnPropertyChanged( string propertyName )
      {
        var handlers = PropertyChanged;
        if( handlers == null )
          return;

        handlers( this, new PropertyChangedEventArgs( propertyName ) );
      }
    }

    /// <summary>
    /// Cell editor context attached to each operand element. Its Column is bound to the editor's
    /// Column, and each change is copied into the base ParentColumn.
    /// </summary>
    private sealed class OperandEditorContext 
      : CellEditorContext
    {
      internal ColumnBase Column
      {
        get
        {
          return ( ColumnBase )GetValue( ColumnProperty );
        }
      }

      internal static readonly DependencyProperty ColumnProperty = FilterExpressionTreeEditor.ColumnProperty.AddOwner(
        typeof( OperandEditorContext ),
        new UIPropertyMetadata( OnColumnChanged ) );

      /// <summary>
      /// Keeps ParentColumn equal to the bound Column; a null column sets ParentColumn to null as
      /// well.
      /// </summary>
      private static void OnColumnChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
      {
        var context = sender as OperandEditorContext;
        if( context == null )
          return;

        context.ParentColumn = ( ColumnBase )e.NewValue;
      }
    }

    /// <summary>
    /// Records the criterion the editor is writing itself, so that OnFilterCriterionChanged skips
    /// refilling the contexts for that value. Only one may be active at a time; creating a second
    /// one before the first is disposed throws InvalidOperationException.
    /// </summary>
    private sealed class PreventUpdateContextFromFilterCriterionDisposable
      : IDisposable
    {
      private FilterExpressionTreeEditor m_owner;

      public PreventUpdateContextFromFilterCriterionDisposable( FilterExpressionTreeEditor owner, FilterCriterion filterCriterion )
      {
        if( owner.m_preventUpdateContextFromFilterCriterion != null )
          throw new InvalidOperationException();

        m_owner = owner;
        owner.m_preventUpdateContextFromFilterCriterion = filterCriterion;
      }

      public void Dispose()
      {
        // Exchanging the owner for null makes Dispose run only once: a second call finds null and
        // returns without touching the owner.
        var owner = Interlocked.Exchange( ref m_owner, null );
        if( owner == null )
          return;

        owner.m_preventUpdateContextFromFilterCriterion = null;
      }
    }

    /// <summary>
    /// Sets a flag that makes UpdateFilterCriterionFromContext return at once while the contexts
    /// are being filled from the criterion. Like the other guard, it throws if the flag is already
    /// set, and disposing it more than once has no further effect.
    /// </summary>
    private sealed class PreventUpdateFilterCriterionFromContextDisposable
      : IDisposable
    {
      private FilterExpressionTreeEditor m_owner;

      public PreventUpdateFilterCriterionFromContextDisposable( FilterExpressionTreeEditor owner )
      {
        if( owner.m_preventUpdateFilterCriterionFromContext )
          throw new InvalidOperationException();

        m_owner = owner;
        owner.m_preventUpdateFilterCriterionFromContext = true;
      }

      public void Dispose()
      {
        var owner = Interlocked.Exchange( ref m_owner, null );
        if( owner == null )
          return;

        owner.m_preventUpdateFilterCriterionFromContext = false;
      }
    }

    #endregion

    #region Constants

    /// <summary>
    /// Slot indexes into m_children. Because visual children are walked in slot order, they come
    /// out as first operand, logical operator, second operand, then notification control.
    /// </summary>
    private const int FirstOperandIndex = 0;
    private const int LogicalOperatorIndex = 1;
    private const int SecondOperandIndex = 2;
    private const int NotificationControlIndex = 3;

    #endregion

    #region Static Fields

    /// <summary>
    /// Default captions keyed by criterion type. They are used when the descriptions are created
    /// and again whenever FilterOperatorsText has no entry for a type.
    /// </summary>
    private static readonly Dictionary<Type, string> FilterOperatorDescriptions;
    /// <summary>
    /// An operator description with no OperatorType. It is listed first whenever DataType is set,
    /// and choosing it leaves that operand out of the built criterion.
    /// </summary>
    private static readonly FilterExpressionOperatorDescription NullOperator;

    #endregion

    #region Static Constructors

    /// <summary>
    /// Registers or borrows every dependency property before any instance exists. The nested
    /// context classes call AddOwner on AndTextProperty, OrTextProperty, ValueTemplateProperty and
    /// ColumnProperty, so these fields must be assigned here before the instance fields create
    /// those contexts.
    /// </summary>
    static FilterExpressionTreeEditor()
    {
      FilterOperatorDescriptions = new Dictionary<Type, string>
      {
        { typeof( GreaterThanFilterCriterion ), "Greater than" }
        , { typeof( GreaterThanOrEqualToFilterCriterion ), "Greater than or equal to" }
        , { typeof( LessThanFilterCriterion ), "Less than" }
        , { typeof( LessThanOrEqualToFilterCriterion ), "Less than or equal to" }
        , { typeof( StartsWithFilterCriterion ), "Starts with" }
        , { typeof( EndsWithFilterCriterion ), "Ends with" }
        , { typeof( ContainsFilterCriterion ), "Contains" }
        , { typeof( EqualToFilterCriterion ), "Equals" }
        , { typeof( DifferentThanFilterCriterion ), "Not equals" }
      };

      NullOperator = new FilterExpressionOperatorDescription();

      // DataType is shared with FilterExpressionEditor; a change picks a new default value
      // template and rebuilds the operator list.
      DataTypeProperty = FilterExpressionEditor.DataTypeProperty.AddOwner(
        typeof( FilterExpressionTreeEditor ),
        new PropertyMetadata( OnDataTypeChanged ) );

      ColumnProperty = FilterExpressionEditor.ColumnProperty.AddOwner( 
        typeof( FilterExpressionTreeEditor ),
        new PropertyMetadata( OnColumnChanged ) );

      // The callback decides whether a new criterion must be copied into the contexts or was
      // written by the editor itself.
      FilterCriterionProperty = FilterExpressionEditor.FilterCriterionProperty.AddOwner(
        typeof( FilterExpressionTreeEditor ),
        new FrameworkPropertyMetadata( OnFilterCriterionChanged ) );

      LogicalOperatorTemplateProperty = DependencyProperty.Register(
        "LogicalOperatorTemplate",
        typeof( DataTemplate ),
        typeof( FilterExpressionTreeEditor ),
        new UIPropertyMetadata( OnLogicalOperatorTemplateChanged ) );

      OperandTemplateProperty = DependencyProperty.Register(
        "OperandTemplate",
        typeof( DataTemplate ),
        typeof( FilterExpressionTreeEditor ),
        new UIPropertyMetadata( OnOperandTemplateChanged ) );

      ValueTemplateProperty = DependencyProperty.Register(
        "ValueTemplate",
        typeof( DataTemplate ),
        typeof( FilterExpressionTreeEditor ),
        new UIPropertyMetadata( OnValueTemplateChanged ) );

      // The default is null. When the criterion cannot be shown and no template is set,
      // CreateNotificationControl creates nothing and the editor has no visible child.
      NotDisplayableTemplateProperty = DependencyProperty.Register(
        "NotDisplayableTemplate",
        typeof( DataTemplate ),
        typeof( FilterExpressionTreeEditor ),
        new UIPropertyMetadata( null, OnNotDisplayableTemplateChanged ) );

      // No change callback is needed for the captions; they reach the logical operator context and
      // the notification control through bindings set up in the constructor.
      AndTextProperty = FilterExpressionEditor.AndTextProperty.AddOwner( typeof( FilterExpressionTreeEditor ) );

      OrTextProperty = FilterExpressionEditor.OrTextProperty.AddOwner( typeof( FilterExpressionTreeEditor ) );

      FilterCriterionNotDisplayableTextProperty = FilterExpressionEditor.FilterCriterionNotDisplayableTextProperty.AddOwner( typeof( FilterExpressionTreeEditor ) );

      // A change rewrites the captions of this instance's operator descriptions.
      FilterOperatorsTextProperty = FilterExpressionEditor.FilterOperatorsTextProperty.AddOwner(
        typeof( FilterExpressionTreeEditor ),
        new UIPropertyMetadata( OnFilterOperatorsTextChanged ) );

      // This default style key is replaced per view by PrepareDefaultStyleKey when the editor is
      // placed in a grid.
      DefaultStyleKeyProperty.OverrideMetadata( typeof( FilterExpressionTreeEditor ), new FrameworkPropertyMetadata( typeof( FilterExpressionTreeEditor ) ) );

      // Overriding the metadata of the inherited parent grid key is how the editor learns which
      // grid, and so which view, it sits in.
      DataGridControl.ParentDataGridControlPropertyKey.OverrideMetadata(
        typeof( FilterExpressionTreeEditor ),
        new FrameworkPropertyMetadata( OnParentDataGridControlChanged ) );
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Each instance builds its own operator descriptions, so changing FilterOperatorsText on one
    /// editor renames only its operators. Dictionary.Add would throw on a duplicate type, but
    /// GetAvailableFilterOperators yields each type once.
    /// </summary>
    public FilterExpressionTreeEditor()
    {
      foreach( var availableFilterOperator in GetAvailableFilterOperators() )
      {
        m_operators.Add( availableFilterOperator.OperatorType, availableFilterOperator );
      }

      // All four bindings use the editor as their source, so the contexts and the notification
      // control follow the editor's Column, captions and not-displayable text.
      m_filterColumnBinding = new Binding()
      {
        Path = new PropertyPath( ColumnProperty ),
        Source = this
      };

      m_andTextBinding = new Binding()
      {
        Path = new PropertyPath( AndTextProperty ),
        Source = this
      };

      m_orTextBinding = new Binding()
      {
        Path = new PropertyPath( OrTextProperty ),
        Source = this
      };
      
      m_notDisplayableTextBinding = new Binding()
      {
        Path = new PropertyPath( FilterCriterionNotDisplayableTextProperty ),
        Source = this
      };

      // Both operand editor contexts follow the editor's Column, which in turn sets their
      // ParentColumn.
      BindingOperations.SetBinding( m_firstOperandEditorContext, OperandEditorContext.ColumnProperty, m_filterColumnBinding );
      BindingOperations.SetBinding( m_secondOperandEditorContext, OperandEditorContext.ColumnProperty, m_filterColumnBinding );

      // A cell editor inside the first operand template edits the first operand context's Value
      // through this binding; the second operand below is wired the same way.
      m_firstOperandEditorContext.ContentBinding =
        new Binding()
        {
          Path = new PropertyPath( OperandContext.ValueProperty ),
          Source = m_firstOperandContext
        };

      m_secondOperandEditorContext.ContentBinding =
        new Binding()
        {
          Path = new PropertyPath( OperandContext.ValueProperty ),
          Source = m_secondOperandContext
        };
      // The operand contexts get a read-only view, so templates can show the offered operators but
      // only UpdateOperandOperators changes them.
      var readOnlyOperators = new ReadOnlyObservableCollection<FilterExpressionOperatorDescription>( m_operandOperators );

      m_firstOperandContext.FilterOperators = readOnlyOperators;
      m_secondOperandContext.FilterOperators = readOnlyOperators;

      BindingOperations.SetBinding( m_logicalOperatorContext, LogicalOperatorContext.AndTextProperty, m_andTextBinding );
      BindingOperations.SetBinding( m_logicalOperatorContext, LogicalOperatorContext.OrTextProperty, m_orTextBinding );

      // An empty property name subscribes to every property change of each context.
      // OnReceiveWeakEvent tells the three apart by sender.
      PropertyChangedEventManager.AddListener( m_logicalOperatorContext, this, string.Empty );
      PropertyChangedEventManager.AddListener( m_firstOperandContext, this, string.Empty );
      PropertyChangedEventManager.AddListener( m_secondOperandContext, this, string.Empty );
    }

    #endregion

    #region Public Properties

    public Type DataType
    {
      get
      {
        return ( Type )GetValue( DataTypeProperty );
      }
      set
      {
        SetValue( DataTypeProperty, value );
      }
    }

    public static readonly DependencyProperty DataTypeProperty;

    /// <summary>
    /// Also reached when a derived class overrides it. The template is updated first because it may
    /// change IsForeignKey, which refreshes the operators; the explicit call below then applies the
    /// new DataType.
    /// </summary>
    protected virtual void OnDataTypeChanged( Type oldValue, Type newValue )
    {
      UpdateDefaultValueTemplate();
      UpdateOperandOperators();
    }

    private static void OnDataTypeChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      var editor = sender as FilterExpressionTreeEditor;
      if( editor == null )
        return;

      editor.OnDataTypeChanged( ( Type )e.OldValue, ( Type )e.NewValue );
    }

    public ColumnBase Column
    {
      get
      {
        return ( ColumnBase )GetValue( ColumnProperty );
      }
      set
      {
        SetValue( ColumnProperty, value );
      }
    }

    public static readonly DependencyProperty ColumnProperty;

    /// <summary>
    /// Moves the weak listener from the old column to the new one, so only the current column's
    /// CellEditor, CellEditorSelector and ForeignKeyConfiguration changes are watched. The default
    /// value template is then recomputed from the new column.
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

      UpdateDefaultValueTemplate();
    }

    private static void OnColumnChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      var editor = sender as FilterExpressionTreeEditor;
      if( editor == null )
        return;

      editor.OnColumnChanged( ( ColumnBase )e.OldValue, ( ColumnBase )e.NewValue );
    }

    public FilterCriterion FilterCriterion
    {
      get
      {
        return ( FilterCriterion )GetValue( FilterCriterionProperty );
      }
      set
      {
        SetValue( FilterCriterionProperty, value );
      }
    }

    public static readonly DependencyProperty FilterCriterionProperty;

    /// <summary>
    /// Skips the refill when the new value equals, by object.Equals, the criterion this editor is
    /// writing itself; this keeps the user's current context state. Otherwise the contexts are
    /// filled under the reverse guard, so filling them does not rebuild the criterion, and the tree
    /// is invalidated because displayability may have changed.
    /// </summary>
    protected virtual void OnFilterCriterionChanged( FilterCriterion oldValue, FilterCriterion newValue )
    {
      if( ( m_preventUpdateContextFromFilterCriterion == null ) || ( !object.Equals( m_preventUpdateContextFromFilterCriterion, newValue ) ) )
      {
        using( PreventUpdateFilterCriterionFromContext() )
        {
          UpdateContextFromFilterCriterion();
        }

        InvalidateTree();
      }
    }

    private static void OnFilterCriterionChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      var editor = sender as FilterExpressionTreeEditor;
      if( editor == null )
        return;

      editor.OnFilterCriterionChanged( ( FilterCriterion )e.OldValue, ( FilterCriterion )e.NewValue );
    }

    public DataTemplate LogicalOperatorTemplate
    {
      get
      {
        return ( DataTemplate )GetValue( LogicalOperatorTemplateProperty );
      }
      set
      {
        SetValue( LogicalOperatorTemplateProperty, value );
      }
    }

    public static readonly DependencyProperty LogicalOperatorTemplateProperty;

    /// <summary>
    /// Drops the current logical operator element so that the next measure loads it again from the
    /// new template.
    /// </summary>
    protected virtual void OnLogicalOperatorTemplateChanged( DataTemplate oldValue, DataTemplate newValue )
    {
      RefreshLogicalOperator();
    }

    private static void OnLogicalOperatorTemplateChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      var editor = sender as FilterExpressionTreeEditor;
      if( editor == null )
        return;

      editor.OnLogicalOperatorTemplateChanged( ( DataTemplate )e.OldValue, ( DataTemplate )e.NewValue );
    }

    public DataTemplate OperandTemplate
    {
      get
      {
        return ( DataTemplate )GetValue( OperandTemplateProperty );
      }
      set
      {
        SetValue( OperandTemplateProperty, value );
      }
    }

    public static readonly DependencyProperty OperandTemplateProperty;

    /// <summary>
    /// Drops both operand elements so that the next measure loads them again from the new template.
    /// </summary>
    protected virtual void OnOperandTemplateChanged( DataTemplate oldValue, DataTemplate newValue )
    {
      RefreshOperands();
    }

    private static void OnOperandTemplateChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      var editor = sender as FilterExpressionTreeEditor;
      if( editor == null )
        return;

      editor.OnOperandTemplateChanged( ( DataTemplate )e.OldValue, ( DataTemplate )e.NewValue );
    }

    public DataTemplate ValueTemplate
    {
      get
      {
        return ( DataTemplate )GetValue( ValueTemplateProperty );
      }
      set
      {
        SetValue( ValueTemplateProperty, value );
      }
    }

    public static readonly DependencyProperty ValueTemplateProperty;

    /// <summary>
    /// Pushes the effective template, the explicit one or the default one, to both operand
    /// contexts.
    /// </summary>
    protected virtual void OnValueTemplateChanged( DataTemplate oldValue, DataTemplate newValue )
    {
      UpdateEffectiveValueTemplate();
    }

    private static void OnValueTemplateChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      var editor = sender as FilterExpressionTreeEditor;
      if( editor == null )
        return;

      editor.OnValueTemplateChanged( ( DataTemplate )e.OldValue, ( DataTemplate )e.NewValue );
    }

    public DataTemplate NotDisplayableTemplate
    {
      get 
      { 
        return ( DataTemplate )GetValue( NotDisplayableTemplateProperty );
      }
      set
      {
        SetValue( NotDisplayableTemplateProperty, value );
      }
    }

    public static readonly DependencyProperty NotDisplayableTemplateProperty;

    /// <summary>
    /// Drops the current notification control so that the next measure can load it from the new
    /// template.
    /// </summary>
    protected virtual void OnNotDisplayableTemplateChanged( DataTemplate oldValue, DataTemplate newValue )
    {
      RefreshNotificationControl();
    }

    private static void OnNotDisplayableTemplateChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      var editor = sender as FilterExpressionTreeEditor;
      if( editor == null )
        return;

      editor.OnNotDisplayableTemplateChanged( ( DataTemplate )e.OldValue, ( DataTemplate )e.NewValue );
    }

    public object AndText
    {
      get
      {
        return GetValue( AndTextProperty );
      }

      set
      {
        SetValue( AndTextProperty, value );
      }
    }

    public static readonly DependencyProperty AndTextProperty;

    public object OrText
    {
      get
      {
        return GetValue( OrTextProperty );
      }

      set
      {
        SetValue( OrTextProperty, value );
      }
    }

    public static readonly DependencyProperty OrTextProperty;


    public object FilterCriterionNotDisplayableText
    {
      get
      {
        return GetValue( FilterCriterionNotDisplayableTextProperty );
      }

      set
      {
        SetValue( FilterCriterionNotDisplayableTextProperty, value );
      }
    }

    public static readonly DependencyProperty FilterCriterionNotDisplayableTextProperty;
    
    public IDictionary FilterOperatorsText
    {
      get
      {
        return ( IDictionary )GetValue( FilterOperatorsTextProperty );
      }
      set
      {
        SetValue( FilterOperatorsTextProperty, value );
      }
    }

    public static readonly DependencyProperty FilterOperatorsTextProperty;

    /// <summary>
    /// Rewrites captions on the existing description objects instead of replacing them, so the
    /// offered list and any selected operator keep the same instances.
    /// </summary>
    private void OnFilterOperatorsTextChanged( IDictionary oldValue, IDictionary newValue )
    {
      UpdateFilterOperatorDescriptions();
    }

    private static void OnFilterOperatorsTextChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      var editor = sender as FilterExpressionTreeEditor;
      if( editor == null )
        return;

      editor.OnFilterOperatorsTextChanged( ( IDictionary )e.OldValue, ( IDictionary )e.NewValue );
    }

    #endregion

    #region Protected Properties

    /// <summary>
    /// Counts the non-null slots each time it is read. GetVisualChild walks the same filtered
    /// sequence, so indexes from zero up to the count minus one line up with it.
    /// </summary>
    protected override int VisualChildrenCount
    {
      get
      {
        return GetChildren().Count();
      }
    }

    /// <summary>
    /// Logical children are the non-null slots, in the same order as the visual children.
    /// </summary>
    protected override IEnumerator LogicalChildren
    {
      get
      {
        return new LogicalChildrenEnumerator( m_children );
      }
    }

    #endregion

    #region Private Properties

    /// <summary>
    /// The reference check avoids pushing the same template to both operand contexts again.
    /// </summary>
    private DataTemplate DefaultValueTemplate
    {
      get
      {
        return m_defaultValueTemplate;
      }
      set
      {
        if( object.ReferenceEquals( value, m_defaultValueTemplate ) )
          return;

        m_defaultValueTemplate = value;

        UpdateEffectiveValueTemplate();
      }
    }

    /// <summary>
    /// An explicit ValueTemplate wins. For example, when ValueTemplate is null and the column's
    /// cell editor has an edit template T, both operands use T.
    /// </summary>
    private DataTemplate EffectiveValueTemplate
    {
      get
      {
        return ValueTemplate ?? DefaultValueTemplate;
      }
    }

    private void UpdateEffectiveValueTemplate()
    {
      var newValue = EffectiveValueTemplate;

      m_firstOperandContext.ValueTemplate = newValue;
      m_secondOperandContext.ValueTemplate = newValue;
    }

    private DataTemplate m_defaultValueTemplate;

    /// <summary>
    /// When true, GetUsableFilterCriterion offers only the null, equals and not-equals operators.
    /// The setter rebuilds the list only when the value actually changes.
    /// </summary>
    private bool IsForeignKey
    {
      get
      {
        return m_isForeignKey;
      }
      set
      {
        if( value == m_isForeignKey )
          return;

        m_isForeignKey = value;
        UpdateOperandOperators();
      }
    }

    private bool m_isForeignKey;

    /// <summary>
    /// Starts as true. A change invalidates the tree, which swaps between the operand controls and
    /// the notification control on the next measure.
    /// </summary>
    private bool IsFilterCriterionDisplayable
    {
      get
      {
        return m_isFilterCriterionDisplayable;
      }
      set
      {
        if( value == m_isFilterCriterionDisplayable )
          return;

        m_isFilterCriterionDisplayable = value;
        InvalidateTree();
      }
    }

    private bool m_isFilterCriterionDisplayable = true;

    /// <summary>
    /// These slot accessors return null before EnsureTree has filled a slot, or after the slot has
    /// been cleared.
    /// </summary>
    private FrameworkElement LogicalOperator
    {
      get
      {
        return m_children[ LogicalOperatorIndex ];
      }
    }

    private FrameworkElement FirstOperand
    {
      get
      {
        return m_children[ FirstOperandIndex ];
      }
    }

    private FrameworkElement SecondOperand
    {
      get
      {
        return m_children[ SecondOperandIndex ];
      }
    }

    private FrameworkElement NotificationControl
    {
      get
      {
        return m_children[ NotificationControlIndex ];
      }
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// Walks the non-null slots. With slots {A, null, C, null}, index 0 gives A, index 1 gives C,
    /// and index 2 or any negative index throws ArgumentOutOfRangeException.
    /// </summary>
    protected override Visual GetVisualChild( int index )
    {
      if( index >= 0 )
      {
        int i = index;

        foreach( var child in GetChildren() )
        {
          if( i == 0 )
            return child;
          --i;
        }
      }

      throw new ArgumentOutOfRangeException( "index" );
    }

    /// <summary>
    /// Builds the tree lazily before measuring. In the displayable case the three stacked elements
    /// get the available width and unlimited height, and the notification control gets a zero size;
    /// otherwise it is the other way round. The desired width is the widest child and the height is
    /// the sum of the heights: for example 100x20, 60x24 and 120x20 give 120x64.
    /// </summary>
    protected override Size MeasureOverride( Size constraint )
    {
      EnsureTree();

      var desiredSize = new Size();
      var zeroHeightConstraint = new Size( constraint.Width, double.PositiveInfinity );
      var zeroWidthConstraint = new Size();

      if( IsFilterCriterionDisplayable )
      {
        desiredSize = AggregateSize( desiredSize, MeasureElement( FirstOperand, zeroHeightConstraint ) );
        desiredSize = AggregateSize( desiredSize, MeasureElement( LogicalOperator, zeroHeightConstraint ) );
        desiredSize = AggregateSize( desiredSize, MeasureElement( SecondOperand, zeroHeightConstraint ) );
        desiredSize = AggregateSize( desiredSize, MeasureElement( NotificationControl, zeroWidthConstraint ) );
      }
      else
      {
        desiredSize = AggregateSize( desiredSize, MeasureElement( FirstOperand, zeroWidthConstraint ) );
        desiredSize = AggregateSize( desiredSize, MeasureElement( LogicalOperator, zeroWidthConstraint ) );
        desiredSize = AggregateSize( desiredSize, MeasureElement( SecondOperand, zeroWidthConstraint ) );
        desiredSize = AggregateSize( desiredSize, MeasureElement( NotificationControl, zeroHeightConstraint ) );
      }

      return desiredSize;
    }

    /// <summary>
    /// Stacks the operand, operator and operand elements from the top, each at its desired size,
    /// and gives hidden elements an empty rectangle. When the criterion cannot be shown, the
    /// notification control fills the whole final size; the full final size is returned in both
    /// cases.
    /// </summary>
    protected override Size ArrangeOverride( Size finalSize )
    {
      var zeroArea = new Rect();

      if( IsFilterCriterionDisplayable )
      {
        Point offset = new Point();

        offset.Y += ArrangeElement( FirstOperand, offset ).Height;
        offset.Y += ArrangeElement( LogicalOperator, offset ).Height;
        offset.Y += ArrangeElement( SecondOperand, offset ).Height;

        ArrangeElement( NotificationControl, zeroArea );
      }
      else
      {
        ArrangeElement( FirstOperand, zeroArea );
        ArrangeElement( LogicalOperator, zeroArea );
        ArrangeElement( SecondOperand, zeroArea );

        ArrangeElement( NotificationControl, new Rect( finalSize ) );
      }

      return finalSize;
    }

    /// <summary>
    /// Mirrors every dependency property change into PropertyChanged with the property's registered
    /// name.
    /// </summary>
    protected override void OnPropertyChanged( DependencyPropertyChangedEventArgs e )
    {
      base.OnPropertyChanged( e );

      OnPropertyChanged( e.Property.Name );
    }

    /// <summary>
    /// The view is null when the editor is not inside a grid. Derived editors can override this to
    /// pick a different key.
    /// </summary>
    protected virtual void PrepareDefaultStyleKey( ViewBase view )
    {
      ViewBase.SetDefaultStyleKey( this, view, typeof( FilterExpressionTreeEditor ), DefaultStyleKeyProperty );
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Yields the nine relational operator types in a fixed order, and creates new description
    /// objects on each enumeration.
    /// </summary>
    private static IEnumerable<FilterExpressionOperatorDescription> GetAvailableFilterOperators()
    {
      yield return CreateFilterOperator( typeof( GreaterThanFilterCriterion ) );
      yield return CreateFilterOperator( typeof( GreaterThanOrEqualToFilterCriterion ) );
      yield return CreateFilterOperator( typeof( LessThanFilterCriterion ) );
      yield return CreateFilterOperator( typeof( LessThanOrEqualToFilterCriterion ) );
      yield return CreateFilterOperator( typeof( StartsWithFilterCriterion ) );
      yield return CreateFilterOperator( typeof( EndsWithFilterCriterion ) );
      yield return CreateFilterOperator( typeof( ContainsFilterCriterion ) );
      yield return CreateFilterOperator( typeof( EqualToFilterCriterion ) );
      yield return CreateFilterOperator( typeof( DifferentThanFilterCriterion ) );
    }

    /// <summary>
    /// Looks the caption up in the static defaults, using an empty string for any type that has no
    /// entry.
    /// </summary>
    private static FilterExpressionOperatorDescription CreateFilterOperator( Type operatorType )
    {
      var operatorDescription = new FilterExpressionOperatorDescription();
      operatorDescription.OperatorType = operatorType;

      string description;
      operatorDescription.Description = FilterOperatorDescriptions.TryGetValue( operatorType, out description ) ? description : string.Empty;

      return operatorDescription;
    }

    /// <summary>
    /// Only And and Or count as logical, and null does not; a logical criterion inside another is
    /// what makes a criterion impossible to show.
    /// </summary>
    private static bool IsLogicalFilterCriterion( FilterCriterion filterCriterion )
    {
      return ( filterCriterion != null ) && ( ( filterCriterion is AndFilterCriterion ) || ( filterCriterion is OrFilterCriterion ) );
    }

    /// <summary>
    /// Reference types and Nullable&lt;T&gt; count as nullable: string and int? do, int does not.
    /// The type must not be null; the caller checks it first.
    /// </summary>
    private static bool IsNullableType( Type type )
    {
      return ( !type.IsValueType ) || ( type.IsGenericType && ( type.GetGenericTypeDefinition() == typeof( Nullable<> ) ) );
    }

    /// <summary>
    /// Derives the view from the new parent grid, or null once the editor leaves it, and lets
    /// PrepareDefaultStyleKey choose the style key.
    /// </summary>
    private static void OnParentDataGridControlChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      var editor = sender as FilterExpressionTreeEditor;
      if( editor == null )
        return;

      var newParentDataGridControl = (DataGridControl)e.NewValue;
      var newView = ( newParentDataGridControl != null ) ? newParentDataGridControl.GetView() : null;

      editor.PrepareDefaultStyleKey( newView );
    }

    /// <summary>
    /// An empty slot measures as zero, so it adds nothing when the sizes are aggregated.
    /// </summary>
    private Size MeasureElement( UIElement element, Size constraint )
    {
      if( element == null )
        return new Size();

      element.Measure( constraint );
      return element.DesiredSize;
    }

    /// <summary>
    /// Arranges the element at its own desired size and returns that size, so the caller can move
    /// the next element down by its height.
    /// </summary>
    private Size ArrangeElement( UIElement element, Point offset )
    {
      if( element == null )
        return new Size();

      var desiredSize = element.DesiredSize;
      element.Arrange( new Rect( offset, desiredSize ) );
      return desiredSize;
    }

    /// <summary>
    /// Returns the area's size, which the callers ignore; an empty slot returns zero.
    /// </summary>
    private Size ArrangeElement( UIElement element, Rect area )
    {
      if( element == null )
        return new Size();

      element.Arrange( area );
      return area.Size;
    }

    /// <summary>
    /// Vertical stacking: the widths take the maximum and the heights add up, so (100,20) and
    /// (60,24) give (100,44).
    /// </summary>
    private Size AggregateSize( Size finalSize, Size desiredSize )
    {
      return new Size( Math.Max(finalSize.Width, desiredSize.Width ), finalSize.Height + desiredSize.Height );
    }

    /// <summary>
    /// Callers call this only after checking that the slot is empty. The slot is set before
    /// AddVisualChild, so the child count already includes the new element.
    /// </summary>
    private void AddChild( FrameworkElement element, int index )
    {
      m_children[ index ] = element;

      AddLogicalChild( element );
      AddVisualChild( element );
    }

    /// <summary>
    /// Does nothing for an empty slot; otherwise it detaches the element from both trees before
    /// freeing the slot.
    /// </summary>
    private void RemoveChild( int index )
    {
      FrameworkElement element = m_children[ index ];
      if( element == null )
        return;

      RemoveVisualChild( element );
      RemoveLogicalChild( element );
      m_children[ index ] = null;
    }

    private IEnumerable<FrameworkElement> GetChildren()
    {
      return m_children.Where( item => item != null );
    }

    /// <summary>
    /// Runs once after each invalidation; the flag is set first, so a nested call returns at once.
    /// Building needs a displayable criterion and both templates, and it fills missing slots in the
    /// order operator, first operand, second operand, stopping at the first template whose content
    /// is not a FrameworkElement. Any failure clears all three slots and shows the notification
    /// control; success removes that control and refills the contexts, which may change
    /// displayability and invalidate the tree again.
    /// </summary>
    private void EnsureTree()
    {
      if( m_treeCreated )
        return;

      m_treeCreated = true;

      var logicalOperatorTemplate = LogicalOperatorTemplate;
      var operandTemplate = OperandTemplate;

      var unableToCreateTree = !IsFilterCriterionDisplayable || ( logicalOperatorTemplate == null ) || ( operandTemplate == null );

      if( !unableToCreateTree )
      {
        if( !unableToCreateTree && ( LogicalOperator == null ) )
        {
          unableToCreateTree = !CreateLogicalOperator( logicalOperatorTemplate, m_logicalOperatorContext );
        }

        if( !unableToCreateTree && ( FirstOperand == null ) )
        {
          unableToCreateTree = !CreateFirstOperand( operandTemplate, m_firstOperandContext, m_firstOperandEditorContext );
        }

        if( !unableToCreateTree && ( SecondOperand == null ) )
        {
          unableToCreateTree = !CreateSecondOperand( operandTemplate, m_secondOperandContext, m_secondOperandEditorContext );
        }
      }

      if( unableToCreateTree )
      {
        ClearLogicalOperator();
        ClearFirstOperand();
        ClearSecondOperand();

        CreateNotificationControl( NotDisplayableTemplate );
      }
      else
      {
        ClearNotificationControl();
        UpdateContextFromFilterCriterion();
      }
    }

    /// <summary>
    /// Returns false, creating nothing, when the template is null, the slot is already filled, or
    /// the template's root is not a FrameworkElement.
    /// </summary>
    private bool CreateLogicalOperator(
      DataTemplate template,
      LogicalOperatorContext context )
    {
      if( template == null )
        return false;

      var operand = m_children[ LogicalOperatorIndex ];
      if( operand != null )
        return false;

      operand = template.LoadContent() as FrameworkElement;
      if( operand == null )
        return false;

      // The shared context becomes the template's data context, so its bindings reach
      // FilterCriteriaMode, AndText and OrText.
      operand.DataContext = context;
      AddChild( operand, LogicalOperatorIndex );

      return true;
    }

    private bool CreateFirstOperand(
      DataTemplate template,
      OperandContext context,
      OperandEditorContext editorContext )
    {
      return CreateOperand( FirstOperandIndex, template, context, editorContext );
    }

    private bool CreateSecondOperand(
      DataTemplate template,
      OperandContext context,
      OperandEditorContext editorContext )
    {
      return CreateOperand( SecondOperandIndex, template, context, editorContext );
    }

    /// <summary>
    /// Follows the same rules as the other creators, but the DataContext is bound to
    /// FilterCriterionNotDisplayableText, so the template shows that text and follows its changes.
    /// </summary>
    private bool CreateNotificationControl( DataTemplate template )
    {
      if( template == null )
        return false;

      var operand = m_children[ NotificationControlIndex ];
      if( operand != null )
        return false;

      operand = template.LoadContent() as FrameworkElement;
      if( operand == null )
        return false;

      BindingOperations.SetBinding( operand, FrameworkElement.DataContextProperty, m_notDisplayableTextBinding );

      AddChild( operand, NotificationControlIndex );

      return true;
    }

    /// <summary>
    /// Besides the data context, the operand gets its cell editor context through
    /// Cell.SetCellEditorContext, which carries the column and the binding to the operand's Value.
    /// </summary>
    private bool CreateOperand(
      int index,
      DataTemplate template,
      OperandContext context,
      OperandEditorContext editorContext )
    {
      if( template == null )
        return false;

      var operand = m_children[ index ];
      if( operand != null )
        return false;

      operand = template.LoadContent() as FrameworkElement;
      if( operand == null )
        return false;

      operand.DataContext = context;
      Cell.SetCellEditorContext( operand, editorContext );

      AddChild( operand, index );

      return true;
    }

    private void ClearLogicalOperator()
    {
      RemoveChild( LogicalOperatorIndex );
    }

    private void ClearFirstOperand()
    {
      ClearOperand( FirstOperandIndex );
    }

    private void ClearSecondOperand()
    {
      ClearOperand( SecondOperandIndex );
    }

    private void ClearNotificationControl()
    {
      RemoveChild( NotificationControlIndex );
    }

    /// <summary>
    /// Detaches both contexts before removing the element, so the discarded element no longer
    /// refers to them.
    /// </summary>
    private void ClearOperand( int index )
    {
      var operand = m_children[ index ];
      if( operand == null )
        return;

      Cell.SetCellEditorContext( operand, null );
      operand.DataContext = null;

      RemoveChild( index );
    }

    /// <summary>
    /// Each Refresh method clears the slots a template change affects and defers rebuilding to the
    /// next measure.
    /// </summary>
    private void RefreshLogicalOperator()
    {
      ClearLogicalOperator();
      InvalidateTree();
    }

    private void RefreshOperands()
    {
      ClearFirstOperand();
      ClearSecondOperand();
      InvalidateTree();
    }

    private void RefreshNotificationControl()
    {
      ClearNotificationControl();
      InvalidateTree();
    }

    /// <summary>
    /// The precedence is the column's CellEditorSelector, then the column's CellEditor, then the
    /// foreign key configuration's default editor, then the default editor for DataType.
    /// isForeignKey is true only when the chosen editor is that foreign key default. For example,
    /// with CellEditor null and a DefaultCellEditor E, E is returned with true; with a different
    /// CellEditor set, that editor is returned with false.
    /// </summary>
    private CellEditor GetCellEditor( ColumnBase column, Type dataType, out bool isForeignKey )
    {
      isForeignKey = false;

      if( column != null )
      {
        var cellEditorSelector = column.CellEditorSelector;
        if( cellEditorSelector != null )
        {
          // The selector is asked without an item, and its answer is returned as it is, even null,
          // so the DataType fallback below is not tried.
          return cellEditorSelector.SelectCellEditor( column, null );
        }

        var cellEditor = column.CellEditor;

        var c = column as Column;
        if( c != null )
        {
          var foreignKeyConfiguration = c.ForeignKeyConfiguration;
          if( foreignKeyConfiguration != null )
          {
            var defaultCellEditor = foreignKeyConfiguration.DefaultCellEditor;
            if( defaultCellEditor != null )
            {
              if( cellEditor != null )
              {
                isForeignKey = ( cellEditor == defaultCellEditor );
              }
              else
              {
                cellEditor = defaultCellEditor;
                isForeignKey = true;
              }
            }
          }
        }

        if( cellEditor != null )
          return cellEditor;
      }

      if( dataType != null )
      {
        var cellEditor = DefaultCellEditorSelector.SelectCellEditor( dataType );
        if( cellEditor != null )
          return cellEditor;
      }

      return null;
    }

    /// <summary>
    /// Yields nothing when DataType is null. For string the list is the null entry, the four
    /// comparisons (string is IComparable), starts with, ends with, contains, equals and not
    /// equals, 10 in all. For int it is 7 entries, for an enum 3, and for a foreign key column 3.
    /// </summary>
    private IEnumerable<FilterExpressionOperatorDescription> GetUsableFilterCriterion( Type dataType, bool isForeignKey )
    {
      if( dataType != null )
      {
        yield return NullOperator;

        if( typeof( IComparable ).IsAssignableFrom( dataType ) && !dataType.IsEnum && !isForeignKey )
        {
          yield return m_operators[ typeof( GreaterThanFilterCriterion ) ];
          yield return m_operators[ typeof( GreaterThanOrEqualToFilterCriterion ) ];
          yield return m_operators[ typeof( LessThanFilterCriterion ) ];
          yield return m_operators[ typeof( LessThanOrEqualToFilterCriterion ) ];
        }

        if( typeof( string ).IsAssignableFrom( dataType ) && !isForeignKey )
        {
          yield return m_operators[ typeof( StartsWithFilterCriterion ) ];
          yield return m_operators[ typeof( EndsWithFilterCriterion ) ];
          yield return m_operators[ typeof( ContainsFilterCriterion ) ];
        }

        yield return m_operators[ typeof( EqualToFilterCriterion ) ];
        yield return m_operators[ typeof( DifferentThanFilterCriterion ) ];
      }
    }

    /// <summary>
    /// Reconciles the offered list in place, so selections bound to existing items stay valid.
    /// Items that Diff reports as removed or added are taken out, walking backwards so the indexes
    /// still to visit do not shift. Missing entries are then inserted at their position in the new
    /// order. For example, if [null, =, ≠] becomes the int list and nothing is removed, the
    /// comparisons are inserted at indexes 1 to 4.
    /// </summary>
    private void UpdateOperandOperators()
    {
      var newValues = GetUsableFilterCriterion( DataType, IsForeignKey ).ToList();

      var removedValues = new HashSet<FilterExpressionOperatorDescription>();
      var addedValues = new HashSet<FilterExpressionOperatorDescription>();
      m_operandOperators.Diff( newValues, null, removedValues, addedValues );

      if( removedValues.Count > 0 || addedValues.Count > 0 )
      {
        for( int i = m_operandOperators.Count - 1; i >= 0; --i )
        {
          var item = m_operandOperators[ i ];
          if( removedValues.Contains( item ) || addedValues.Contains( item ) )
          {
            m_operandOperators.RemoveAt( i );
          }
        }
      }

      for( int i = 0; i < newValues.Count && m_operandOperators.Count < newValues.Count; ++i )
      {
        var newValue = newValues[ i ];
        // Entries are compared by reference, which works because every list is built from the same
        // m_operators instances and the shared NullOperator.
        if( i >= m_operandOperators.Count || ( m_operandOperators[ i ] != newValue ) )
        {
          m_operandOperators.Insert( i, newValue );
        }
      }
    }

    /// <summary>
    /// For each operator type, an entry in FilterOperatorsText wins over the default caption. A
    /// user value that is not a string becomes an empty caption, and so does a type found in
    /// neither dictionary. For example, mapping the contains type to "Includes" renames only that
    /// operator.
    /// </summary>
    private void UpdateFilterOperatorDescriptions()
    {
      var userValues = FilterOperatorsText;
      var defaultsValues = FilterOperatorDescriptions;

      foreach( var filterOperator in m_operators.Values )
      {
        var operatorType = filterOperator.OperatorType;

        string description = null;

        if( ( userValues != null ) && userValues.Contains( operatorType ) )
        {
          description = userValues[ operatorType ] as string;
        }
        else if( ( defaultsValues != null ) && defaultsValues.ContainsKey( operatorType ) )
        {
          description = defaultsValues[ operatorType ];
        }

        filterOperator.Description = description ?? string.Empty;
      }
    }

    /// <summary>
    /// Takes the chosen editor's EditTemplate, or null when no editor is found. Setting
    /// IsForeignKey afterwards may narrow or widen the offered operators.
    /// </summary>
    private void UpdateDefaultValueTemplate()
    {
      var column = Column;
      var dataType = DataType;

      bool isForeignKey = false;

      var cellEditor = GetCellEditor( column, dataType, out isForeignKey );
      DefaultValueTemplate = ( cellEditor != null ) ? cellEditor.EditTemplate : null;
      IsForeignKey = isForeignKey;
    }

    /// <summary>
    /// An And or Or whose two children are not logical sets the mode and both operands. Any other
    /// criterion, null included, goes into the first operand alone, clearing the second operand and
    /// the mode. A nested And or Or clears all three and marks the criterion as not displayable.
    /// For example, And(&gt; 5, &lt; 10) gives the mode And, first operand "&gt;" with 5, and
    /// second operand "&lt;" with 10.
    /// </summary>
    private void UpdateContextFromFilterCriterion() 
    {
      var filterCriterion = FilterCriterion;

      var andFilterCriterion = filterCriterion as AndFilterCriterion;
      var orFilterCriterion = filterCriterion as OrFilterCriterion;

      bool isFilterCriterionDisplayable = false;

      if( andFilterCriterion != null )
      {
        isFilterCriterionDisplayable = !IsLogicalFilterCriterion( andFilterCriterion.FirstFilterCriterion )
          && !IsLogicalFilterCriterion( andFilterCriterion.SecondFilterCriterion );

        if( isFilterCriterionDisplayable )
        {
          UpdateContextFromFilterCriterion( m_logicalOperatorContext, andFilterCriterion );
          UpdateContextFromFilterCriterion( m_firstOperandContext, andFilterCriterion.FirstFilterCriterion );
          UpdateContextFromFilterCriterion( m_secondOperandContext, andFilterCriterion.SecondFilterCriterion );
        }
      }
      else if( orFilterCriterion != null )
      {
        isFilterCriterionDisplayable = !IsLogicalFilterCriterion( orFilterCriterion.FirstFilterCriterion )
          && !IsLogicalFilterCriterion( orFilterCriterion.SecondFilterCriterion );

        if( isFilterCriterionDisplayable )
        {
          UpdateContextFromFilterCriterion( m_logicalOperatorContext, orFilterCriterion );
          UpdateContextFromFilterCriterion( m_firstOperandContext, orFilterCriterion.FirstFilterCriterion );
          UpdateContextFromFilterCriterion( m_secondOperandContext, orFilterCriterion.SecondFilterCriterion );
        }
      }
      else
      {
        isFilterCriterionDisplayable = true;

        UpdateContextFromFilterCriterion( m_logicalOperatorContext, null );
        UpdateContextFromFilterCriterion( m_firstOperandContext, filterCriterion );
        UpdateContextFromFilterCriterion( m_secondOperandContext, null );
      }

      if( !isFilterCriterionDisplayable )
      {
        UpdateContextFromFilterCriterion( m_logicalOperatorContext, null );
        UpdateContextFromFilterCriterion( m_firstOperandContext, null );
        UpdateContextFromFilterCriterion( m_secondOperandContext, null );
      }

      IsFilterCriterionDisplayable = isFilterCriterionDisplayable;
    }

    /// <summary>
    /// Clearing the mode returns it to the metadata default, And.
    /// </summary>
    private void UpdateContextFromFilterCriterion( LogicalOperatorContext context, FilterCriterion filterCriterion )
    {
      var andFilterCriterion = filterCriterion as AndFilterCriterion;
      var orFilterCriterion = filterCriterion as OrFilterCriterion;

      if( andFilterCriterion != null )
      {
        context.FilterCriteriaMode = FilterCriteriaMode.And;
      }
      else if( orFilterCriterion != null )
      {
        context.FilterCriteriaMode = FilterCriteriaMode.Or;
      }
      else
      {
        context.ClearValue( LogicalOperatorContext.FilterCriteriaModeProperty );
      }
    }

    /// <summary>
    /// The operator is looked up by the criterion's exact runtime type, so a type not in
    /// m_operators keeps the value but clears the operator. A criterion that is not relational
    /// clears both the value and the operator.
    /// </summary>
    private void UpdateContextFromFilterCriterion( OperandContext context, FilterCriterion filterCriterion )
    {
      var relationalFilterCriterion = filterCriterion as RelationalFilterCriterion;
      if( relationalFilterCriterion != null )
      {
        context.Value = relationalFilterCriterion.Value;
      }
      else
      {
        context.ClearValue( OperandContext.ValueProperty );
      }

      var type = ( relationalFilterCriterion != null ) ? relationalFilterCriterion.GetType() : null;
      FilterExpressionOperatorDescription filterOperator = null;

      if( ( type != null ) && m_operators.TryGetValue( type, out filterOperator ) )
      {
        context.FilterOperator = filterOperator;
      }
      else
      {
        context.ClearValue( OperandContext.FilterOperatorProperty );
      }
    }

    /// <summary>
    /// Each operand is turned into a criterion; two are joined by the current mode, one stands
    /// alone, and none gives null. For example, first operand "&gt; 5" and second operand on the
    /// null entry give GreaterThan 5 whatever the mode. A non-null result is written under the
    /// guard, so OnFilterCriterionChanged does not refill the contexts the user is editing.
    /// </summary>
    private void UpdateFilterCriterionFromContext()
    {
      if( m_preventUpdateFilterCriterionFromContext )
        return;

      var firstOperandFilterCriterion = CreateFilterCriterionFromOperand( m_firstOperandContext );
      var secondOperandFilterCriterion = CreateFilterCriterionFromOperand( m_secondOperandContext );

      FilterCriterion newFilterCriterion = firstOperandFilterCriterion ?? secondOperandFilterCriterion;

      switch( m_logicalOperatorContext.FilterCriteriaMode )
      {
        case FilterCriteriaMode.And:
          if( ( firstOperandFilterCriterion != null ) && ( secondOperandFilterCriterion != null ) )
          {
            newFilterCriterion = new AndFilterCriterion( firstOperandFilterCriterion, secondOperandFilterCriterion );
          }
          break;
        case FilterCriteriaMode.Or:
          if( ( firstOperandFilterCriterion != null ) && ( secondOperandFilterCriterion != null ) )
          {
            newFilterCriterion = new OrFilterCriterion( firstOperandFilterCriterion, secondOperandFilterCriterion );
          }
          break;
        case FilterCriteriaMode.None:
          break;
        default:
          throw new NotSupportedException();
      }

      // The check uses the criterion's Equals, so a rebuilt criterion equal to the current one
      // raises no change.
      if( object.Equals( newFilterCriterion, FilterCriterion ) )
        return;

      if( newFilterCriterion != null )
      {
        using( PreventUpdateContextFromFilterCriterion( newFilterCriterion ) )
        {
          FilterCriterion = newFilterCriterion;
        }
      }
      else
      {
        // Writing null is not guarded, so OnFilterCriterionChanged refills the contexts from null:
        // it clears both operands' values and operators and resets the mode to And, all under the
        // reverse guard so this does not loop back here.
        FilterCriterion = null;
      }
    }

    /// <summary>
    /// Returns null when the operand has no usable value or operator. A null value is kept only for
    /// nullable data types, and for string types it becomes string.Empty. For example, with
    /// DataType int and a null value the result is null, while with DataType string, a null value
    /// and the contains operator it is a contains criterion on the empty string.
    /// </summary>
    private FilterCriterion CreateFilterCriterionFromOperand( OperandContext context )
    {
      if( context == null )
        return null;

      var value = context.Value;
      if( value == null )
      {
        var dataType = DataType;
        if( ( dataType == null ) || !IsNullableType( dataType ) )
          return null;

        if( typeof( string ).IsAssignableFrom( dataType ) )
        {
          value = string.Empty;
        }
      }

      var operatorDescription = context.FilterOperator;
      if( operatorDescription == null )
        return null;

      var operatorType = operatorDescription.OperatorType;
      if( operatorType == null )
        return null;

      // The operator type is created through its parameterless constructor. Any exception while
      // creating it or assigning Value gives null, which drops that operand instead of throwing
      // out of a property change handler.
      RelationalFilterCriterion criterion = null;
      try
      {
        criterion = Activator.CreateInstance( operatorType ) as RelationalFilterCriterion;
        if( criterion == null )
          return null;

        criterion.Value = value;
      }
      catch( Exception )
      {
        return null;
      }

      return criterion;
    }

    /// <summary>
    /// Meant for a using block; the guarded criterion is released when the block ends.
    /// </summary>
    private IDisposable PreventUpdateContextFromFilterCriterion( FilterCriterion current )
    {
      return new PreventUpdateContextFromFilterCriterionDisposable( this, current );
    }

    private IDisposable PreventUpdateFilterCriterionFromContext()
    {
      return new PreventUpdateFilterCriterionFromContextDisposable( this );
    }

    /// <summary>
    /// Only marks the tree stale and requests a measure; the rebuild happens in MeasureOverride
    /// through EnsureTree.
    /// </summary>
    private void InvalidateTree()
    {
      m_treeCreated = false;

      InvalidateMeasure();
    }

    /// <summary>
    /// A null or empty property name means all properties changed, so it also triggers a rebuild.
    /// </summary>
    private void OnLogicalOperatorContextPropertyChanged( object sender, PropertyChangedEventArgs e )
    {
      var propertyName = e.PropertyName;

      if( string.IsNullOrEmpty( propertyName ) || ( propertyName == LogicalOperatorContext.FilterCriteriaModeProperty.Name ) )
      {
        UpdateFilterCriterionFromContext();
      }
    }

    /// <summary>
    /// Only the chosen operator and the value affect the built criterion; changes to the offered
    /// operators or the value template are ignored.
    /// </summary>
    private void OnOperandContextPropertyChanged( object sender, PropertyChangedEventArgs e )
    {
      var propertyName = e.PropertyName;

      if( string.IsNullOrEmpty( propertyName ) 
        || ( propertyName == OperandContext.FilterOperatorProperty.Name )
        || ( propertyName == OperandContext.ValueProperty.Name ) )
      {
        UpdateFilterCriterionFromContext();
      }
    }

    /// <summary>
    /// Reacts only to the column properties that GetCellEditor reads, or to a change of all
    /// properties, by recomputing the default template and the foreign key flag.
    /// </summary>
    private void OnColumnPropertyChanged( object sender, PropertyChangedEventArgs e )
    {
      var propertyName = e.PropertyName;

      if( string.IsNullOrEmpty( propertyName ) 
        || ( propertyName == ColumnBase.CellEditorProperty.Name )
        || ( propertyName == ColumnBase.CellEditorSelectorProperty.Name )
        || ( propertyName == Xceed.Wpf.DataGrid.Column.ForeignKeyConfigurationProperty.Name ) )
      {
        UpdateDefaultValueTemplate();
      }
    }

    #endregion

    #region INotifyPropertyChanged Members

    /// <summary>
    /// Raised for every dependency property change of the editor, with the property's registered
    /// name.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged( string propertyName )
    {
      var handlers = PropertyChanged;
      if( handlers == null )
        return;

      handlers( this, new PropertyChangedEventArgs( propertyName ) );
    }

    #endregion

    #region IWeakEventListener

    bool IWeakEventListener.ReceiveWeakEvent( Type managerType, object sender, EventArgs e )
    {
      return OnReceiveWeakEvent( managerType, sender, e );
    }

    /// <summary>
    /// Routes property change events by sender identity: the logical operator context, either
    /// operand context, or the current Column. Any property change event is reported as handled,
    /// even from an unknown sender, and events from any other manager type return false.
    /// </summary>
    protected virtual bool OnReceiveWeakEvent( Type managerType, object sender, EventArgs e )
    {
      if( managerType == typeof( PropertyChangedEventManager ) )
      {
        var eventArgs = ( PropertyChangedEventArgs )e;

        if( sender == m_logicalOperatorContext )
        {
          OnLogicalOperatorContextPropertyChanged( sender, eventArgs );
        }
        else if( ( sender == m_firstOperandContext ) || ( sender == m_secondOperandContext ) )
        {
          OnOperandContextPropertyChanged( sender, eventArgs );
        }
        else if( sender == Column )
        {
          OnColumnPropertyChanged( sender, eventArgs );
        }
      }
      else
      {
        return false;
      }

      return true;
    }

    #endregion

    /// <summary>
    /// One slot per index constant: first operand, logical operator, second operand and
    /// notification control.
    /// </summary>
    private readonly FrameworkElement[] m_children = new FrameworkElement[ 4 ];
    private readonly LogicalOperatorContext m_logicalOperatorContext = new LogicalOperatorContext();
    private readonly OperandContext m_firstOperandContext = new OperandContext();
    private readonly OperandContext m_secondOperandContext = new OperandContext();
    private readonly OperandEditorContext m_firstOperandEditorContext = new OperandEditorContext();
    private readonly OperandEditorContext m_secondOperandEditorContext = new OperandEditorContext();
    /// <summary>
    /// This instance's operator descriptions keyed by criterion type; both the offered list and the
    /// operators read back from a criterion use these same objects.
    /// </summary>
    private readonly Dictionary<Type, FilterExpressionOperatorDescription> m_operators = new Dictionary<Type, FilterExpressionOperatorDescription>();
    /// <summary>
    /// The operators offered for the current DataType and foreign key flag, shown to the operand
    /// contexts through a read-only wrapper.
    /// </summary>
    private readonly ObservableCollection<FilterExpressionOperatorDescription> m_operandOperators = new ObservableCollection<FilterExpressionOperatorDescription>();
    private readonly Binding m_filterColumnBinding;
    private readonly Binding m_andTextBinding;
    private readonly Binding m_orTextBinding;
    private readonly Binding m_notDisplayableTextBinding;
    /// <summary>
    /// False whenever the children must be rebuilt on the next measure.
    /// </summary>
    private bool m_treeCreated;
    /// <summary>
    /// The criterion the editor is writing itself, or null when no such write is in progress.
    /// </summary>
    private FilterCriterion m_preventUpdateContextFromFilterCriterion;
    private bool m_preventUpdateFilterCriterionFromContext;
  }
}
