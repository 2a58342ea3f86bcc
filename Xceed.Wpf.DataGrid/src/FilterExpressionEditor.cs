/*
 * A WPF control that edits a column filter as a draft. FilterCriterion holds the applied value,
 * and each change to it is copied into the private EditingFilterCriterion. That draft is two-way
 * bound to the FilterCriterionProperty of the template part PART_FilterExpressionTreeHost. Changes
 * to either property recompute a dirty flag, so ApplyChanges is enabled only while the draft
 * differs from the applied value. ApplyChanges copies the draft back and raises
 * ColumnFilterControlWindow.ClosedEvent; CancelChanges only raises that event.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Xceed.Wpf.DataGrid.FilterCriteria;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
  [TemplatePart( Name = "PART_FilterExpressionTreeHost", Type = typeof( FilterExpressionTreeEditor ) )]
  public class FilterExpressionEditor : Control, INotifyPropertyChanged
  {
    static FilterExpressionEditor()
    {
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( FilterExpressionEditor ), new FrameworkPropertyMetadata( typeof( FilterExpressionEditor ) ) );
      // Overriding metadata on the inherited parent-grid key attaches a callback, so the default
      // style key follows the parent grid's view.
      DataGridControl.ParentDataGridControlPropertyKey.OverrideMetadata( typeof( FilterExpressionEditor ), new FrameworkPropertyMetadata( new PropertyChangedCallback( FilterExpressionEditor.OnParentDataGridControlChanged ) ) );
    }

    public FilterExpressionEditor()
    {
      Type type = this.GetType();
      // An empty, sealed Style keyed by the runtime type goes into the control's own resources, so
      // a lookup by that type key within this control's resource scope finds it.
      Style baseStyle = new Style( type );
      baseStyle.Seal();

      this.Resources.Add( type, baseStyle );

      // The commands are bound on the control itself; each handler marks its event handled so it
      // goes no further.
      this.CommandBindings.Add( new CommandBinding( ApplyChanges, OnApplyChangesExecuted, OnApplyChangesCanExecute ) );
      this.CommandBindings.Add( new CommandBinding( CancelChanges, OnCancelChangesExecuted, OnCancelChangesCanExecute ) );
    }

    #region properties

    public System.Type DataType
    {
      get
      {
        return ( System.Type )this.GetValue( FilterExpressionEditor.DataTypeProperty );
      }
      set
      {
        this.SetValue( FilterExpressionEditor.DataTypeProperty, value );
      }
    }
    public static readonly DependencyProperty DataTypeProperty =
        DependencyProperty.Register( "DataType", typeof( System.Type ), typeof( FilterExpressionEditor ), new PropertyMetadata( null ) );

    public ColumnBase Column
    {
      get
      {
        return ( ColumnBase )GetValue( FilterExpressionEditor.ColumnProperty );
      }
      set
      {
        this.SetValue( FilterExpressionEditor.ColumnProperty, value );
      }
    }
    public static readonly DependencyProperty ColumnProperty =
        DependencyProperty.Register( "Column", typeof( ColumnBase ), typeof( FilterExpressionEditor ), new PropertyMetadata( null ) );


    public FilterCriterion FilterCriterion
    {
      get
      {
        return ( FilterCriterion )this.GetValue( FilterCriterionProperty );
      }
      set
      {
        this.SetValue( FilterCriterionProperty, value );
      }
    }

    /// <summary>
    /// BindsTwoWayByDefault makes a binding on FilterCriterion with no explicit Mode write applied
    /// values back to its source.
    /// </summary>
    public static readonly DependencyProperty FilterCriterionProperty =
        DependencyProperty.Register(
            "FilterCriterion",
            typeof( FilterCriterion ),
            typeof( FilterExpressionEditor ),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                new PropertyChangedCallback( FilterExpressionEditor.OnFilterCriterionChanged ) ) );

    /// <summary>
    /// A new applied value replaces the draft and drops any unapplied edits. Setting
    /// FilterCriterion to X sets the draft to X, whose own callback finds both equal and clears the
    /// dirty flag. The UpdateIsDirty call here then finds nothing to change.
    /// </summary>
    private void OnFilterCriterionChanged( FilterCriterion oldValue, FilterCriterion newValue )
    {
      this.EditingFilterCriterion = newValue;
      this.UpdateIsDirty();
    }

    private static void OnFilterCriterionChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      FilterExpressionEditor filterExpression = sender as FilterExpressionEditor;
      // The callback is registered only for this type, but a non-editor sender is ignored.
      if( filterExpression == null )
        return;

      filterExpression.OnFilterCriterionChanged( ( FilterCriterion )e.OldValue, ( FilterCriterion )e.NewValue );
    }

    public object AndText
    {
      get
      {
        return ( object )this.GetValue( FilterExpressionEditor.AndTextProperty );
      }
      set
      {
        this.SetValue( FilterExpressionEditor.AndTextProperty, value );
      }
    }
    public static readonly DependencyProperty AndTextProperty =
        DependencyProperty.Register( "AndText", typeof( object ), typeof( FilterExpressionEditor ), new UIPropertyMetadata( "And" ) );

    public object OrText
    {
      get
      {
        return ( object )this.GetValue( FilterExpressionEditor.OrTextProperty );
      }
      set
      {
        this.SetValue( FilterExpressionEditor.OrTextProperty, value );
      }
    }
    public static readonly DependencyProperty OrTextProperty =
        DependencyProperty.Register( "OrText", typeof( object ), typeof( FilterExpressionEditor ), new UIPropertyMetadata( "Or" ) );

    public object FilterCriterionNotDisplayableText
    {
      get
      {
        return ( object )this.GetValue( FilterExpressionEditor.FilterCriterionNotDisplayableTextProperty );
      }
      set
      {
        this.SetValue( FilterExpressionEditor.FilterCriterionNotDisplayableTextProperty, value );
      }
    }
    /// <summary>
    /// Default text for a criterion that cannot be displayed; nothing in this class reads it.
    /// </summary>
    public static readonly DependencyProperty FilterCriterionNotDisplayableTextProperty =
        DependencyProperty.Register( "FilterCriterionNotDisplayableText", typeof( object ), typeof( FilterExpressionEditor ), new UIPropertyMetadata( "The filter criterion cannot be displayed." ) );

    public System.Collections.IDictionary FilterOperatorsText
    {
      get
      {
        return ( System.Collections.IDictionary )this.GetValue( FilterExpressionEditor.FilterOperatorsTextProperty );
      }
      set
      {
        this.SetValue( FilterExpressionEditor.FilterOperatorsTextProperty, value );
      }
    }
    /// <summary>
    /// No operator texts by default.
    /// </summary>
    public static readonly DependencyProperty FilterOperatorsTextProperty =
        DependencyProperty.Register( "FilterOperatorsText", typeof( System.Collections.IDictionary ), typeof( FilterExpressionEditor ), new UIPropertyMetadata( null ) );

    public object OkButtonContent
    {
      get
      {
        return ( object )this.GetValue( FilterExpressionEditor.OkButtonContentProperty );
      }
      set
      {
        this.SetValue( FilterExpressionEditor.OkButtonContentProperty, value );
      }
    }
    public static readonly DependencyProperty OkButtonContentProperty =
        DependencyProperty.Register( "OkButtonContent", typeof( object ), typeof( FilterExpressionEditor ), new UIPropertyMetadata( "OK" ) );

    public object CancelButtonContent
    {
      get
      {
        return ( object )this.GetValue( FilterExpressionEditor.CancelButtonContentProperty );
      }
      set
      {
        this.SetValue( FilterExpressionEditor.CancelButtonContentProperty, value );
      }
    }
    public static readonly DependencyProperty CancelButtonContentProperty =
        DependencyProperty.Register( "CancelButtonContent", typeof( object ), typeof( FilterExpressionEditor ), new UIPropertyMetadata( "Cancel" ) );


    private FilterCriterion EditingFilterCriterion
    {
      get
      {
        return ( FilterCriterion )this.GetValue( FilterExpressionEditor.EditingFilterCriterionProperty );
      }
      set
      {
        this.SetValue( FilterExpressionEditor.EditingFilterCriterionProperty, value );
      }
    }
    /// <summary>
    /// Private draft criterion; the template part edits it through the two-way binding set up in
    /// FilterExpressionTreeHost.
    /// </summary>
    private static readonly DependencyProperty EditingFilterCriterionProperty =
        DependencyProperty.Register(
            "EditingFilterCriterion",
            typeof( FilterCriterion ),
            typeof( FilterExpressionEditor ),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                new PropertyChangedCallback( FilterExpressionEditor.OnEditingFilterCriterionChanged ) ) );

    private static void OnEditingFilterCriterionChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      FilterExpressionEditor filterExpression = sender as FilterExpressionEditor;
      if( filterExpression == null )
        return;

      filterExpression.UpdateIsDirty();
    }

    /// <summary>
    /// Cached so the command manager is asked to requery only when the flag actually flips.
    /// </summary>
    private bool m_isDirty;

    private bool IsDirty
    {
      get
      {
        return m_isDirty;
      }
    }

    private void UpdateIsDirty()
    {
      // object.Equals handles nulls: both null means clean, exactly one null means dirty, and
      // otherwise the criterion's own Equals decides.
      bool isDirty = ( !object.Equals( this.FilterCriterion, this.EditingFilterCriterion ) );
      if( isDirty == m_isDirty )
        return;

      m_isDirty = isDirty;
      // ApplyChanges' CanExecute reads IsDirty, so a requery is needed for bound buttons to
      // refresh their enabled state.
      CommandManager.InvalidateRequerySuggested();
    }
    #endregion

    private FilterExpressionTreeEditor m_filterExpressionTreeHost;

    private FilterExpressionTreeEditor FilterExpressionTreeHost
    {
      get
      {
        return m_filterExpressionTreeHost;
      }
      set
      {
        // Reassigning the same host does nothing, which avoids rebuilding the binding.
        if( value == m_filterExpressionTreeHost )
          return;

        if( m_filterExpressionTreeHost != null )
        {
          // The old template part is unbound first so it stops writing into the draft.
          BindingOperations.ClearBinding( m_filterExpressionTreeHost, FilterExpressionTreeEditor.FilterCriterionProperty );
        }

        m_filterExpressionTreeHost = value;

        if( m_filterExpressionTreeHost != null )
        {
          // Binds to this control's private draft property, in both directions, so edits in the
          // tree reach EditingFilterCriterion.
          Binding binding = new Binding()
          {
            Path = new PropertyPath( FilterExpressionEditor.EditingFilterCriterionProperty ),
            Mode = BindingMode.TwoWay,
            Source = this
          };

          BindingOperations.SetBinding( m_filterExpressionTreeHost, FilterExpressionTreeEditor.FilterCriterionProperty, binding );
        }
      }
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // The as cast gives null when the part is missing or of another type; the setter then only
      // clears the previous binding.
      this.FilterExpressionTreeHost = this.GetTemplateChild( "PART_FilterExpressionTreeHost" ) as FilterExpressionTreeEditor;
    }

    protected override void OnPropertyChanged( DependencyPropertyChangedEventArgs e )
    {
      base.OnPropertyChanged( e );
      // Every dependency property change, the private draft included, is also raised as
      // PropertyChanged under the property's registered name.
      this.OnPropertyChanged( e.Property.Name );
    }

    protected virtual void PrepareDefaultStyleKey( ViewBase view )
    {
      // The view is null when there is no parent grid.
      ViewBase.SetDefaultStyleKey( this, view, typeof( FilterExpressionEditor ), FrameworkElement.DefaultStyleKeyProperty );
    }

    private static void OnParentDataGridControlChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      FilterExpressionEditor filterExpressionEditor = sender as FilterExpressionEditor;
      if( filterExpressionEditor == null )
        return;

      // NewValue is null when the editor leaves a grid, and the style key is then prepared with a
      // null view.
      DataGridControl parentDataGridControlValue = ( DataGridControl )e.NewValue;
      ViewBase view = ( parentDataGridControlValue != null ) ? parentDataGridControlValue.GetView() : null;

      filterExpressionEditor.PrepareDefaultStyleKey( view );
    }

    private void Close()
    {
      // Raises ColumnFilterControlWindow.ClosedEvent from this control, for an ancestor that
      // handles it.
      this.RaiseEvent( new RoutedEventArgs( ColumnFilterControlWindow.ClosedEvent ) );
    }

    private void OnApplyChangesExecuted( object sender, ExecutedRoutedEventArgs e )
    {
      e.Handled = true;

      // Writing the draft into FilterCriterion goes through its two-way binding, and its callback
      // then sets the draft to the same value, which clears the dirty flag.
      this.FilterCriterion = this.EditingFilterCriterion;

      this.Close();
    }

    private void OnApplyChangesCanExecute( object sender, CanExecuteRoutedEventArgs e )
    {
      e.Handled = true;
      // Disabled while the draft equals the applied criterion.
      e.CanExecute = this.IsDirty;
    }

    private void OnCancelChangesExecuted( object sender, ExecutedRoutedEventArgs e )
    {
      e.Handled = true;

      // Cancel does not revert the draft; unapplied edits remain until FilterCriterion changes
      // again.
      this.Close();
    }

    private void OnCancelChangesCanExecute( object sender, CanExecuteRoutedEventArgs e )
    {
      e.Handled = true;
      // Cancelling is always allowed.
      e.CanExecute = true;
    }

    #region PropertyChanged Event (INotifyPropertyChange Members)

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged( string propertyName )
    {
      // A local copy keeps a handler removed between the check and the call from causing a null
      // invocation.
      PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
      if( propertyChanged != null )
      {
        propertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
      }
    }

    #endregion PropertyChanged Event (INotifyPropertyChange Members)

    /// <summary>
    /// Routed commands owned by this type; the constructor binds them to their handlers.
    /// </summary>
    public static readonly RoutedCommand ApplyChanges = new RoutedCommand( "ApplyChanges", typeof( FilterExpressionEditor ) );
    public static readonly RoutedCommand CancelChanges = new RoutedCommand( "CancelChanges", typeof( FilterExpressionEditor ) );
  }
}
