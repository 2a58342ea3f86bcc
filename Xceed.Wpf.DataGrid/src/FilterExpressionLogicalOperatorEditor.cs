/*
 * Defines a WPF control for choosing whether a filter expression joins its criteria with And or
 * Or. FilterCriteriaMode binds two-way by default and is coerced so that only And or Or can be its
 * value. The AndText and OrText labels reuse the property identifiers of
 * FilterExpressionTreeEditor. Whenever the parent grid property changes, the control picks its
 * default style again from that grid's current view.
 */
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.DataGrid.Converters;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
  public class FilterExpressionLogicalOperatorEditor : Control
  {
    public static readonly DependencyProperty FilterCriteriaModeProperty
      = DependencyProperty.Register( "FilterCriteriaMode", typeof( FilterCriteriaMode ), typeof( FilterExpressionLogicalOperatorEditor ), 
      new FrameworkPropertyMetadata( FilterCriteriaMode.And, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, CoerceFilterCriteriaMode ) );
    public FilterCriteriaMode FilterCriteriaMode
    {
      get
      {
        return ( FilterCriteriaMode )this.GetValue( FilterCriteriaModeProperty );
      }
      set
      {
        this.SetValue( FilterCriteriaModeProperty, value );
      }
    }
    /// <summary>
    /// Coercion callback for FilterCriteriaMode: And and Or pass through unchanged, and any other
    /// value comes back as And, including an integer cast to the enum that names no member.
    /// </summary>
    private static object CoerceFilterCriteriaMode( DependencyObject sender, object baseValue )
    {
      FilterExpressionLogicalOperatorEditor editor = sender as FilterExpressionLogicalOperatorEditor;
      if( editor == null )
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
    /// Registered with AddOwner on FilterExpressionTreeEditor's property rather than registered
    /// anew, so both types share one identifier and its existing metadata.
    /// </summary>
    public static readonly DependencyProperty AndTextProperty = FilterExpressionTreeEditor.AndTextProperty.AddOwner( typeof( FilterExpressionLogicalOperatorEditor ) );
    public object AndText
    {
      get
      {
        return this.GetValue( AndTextProperty );
      }
      set
      {
        this.SetValue( AndTextProperty, value );
      }
    }

    public static readonly DependencyProperty OrTextProperty = FilterExpressionTreeEditor.OrTextProperty.AddOwner( typeof( FilterExpressionLogicalOperatorEditor ) );
    public object OrText
    {
      get
      {
        return this.GetValue( OrTextProperty );
      }
      set
      {
        this.SetValue( OrTextProperty, value );
      }
    }

    static FilterExpressionLogicalOperatorEditor()
    {
      DefaultStyleKeyProperty.OverrideMetadata( typeof( FilterExpressionLogicalOperatorEditor ), new FrameworkPropertyMetadata( typeof( FilterExpressionLogicalOperatorEditor ) ) );
      // Hooks parent grid changes so the style key is worked out again whenever the control is
      // attached to a grid, moved to another grid or detached from one.
      DataGridControl.ParentDataGridControlPropertyKey.OverrideMetadata( typeof( FilterExpressionLogicalOperatorEditor ), new FrameworkPropertyMetadata( OnParentDataGridControlChanged ) );
    }

    protected virtual void PrepareDefaultStyleKey( ViewBase view )
    {
      ViewBase.SetDefaultStyleKey( this, view, typeof( FilterExpressionLogicalOperatorEditor ), DefaultStyleKeyProperty );
    }

    private static void OnParentDataGridControlChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      FilterExpressionLogicalOperatorEditor operatorEditor = sender as FilterExpressionLogicalOperatorEditor;
      if( operatorEditor == null )
        return;

      DataGridControl newGridControl = ( DataGridControl )e.NewValue;
      // A null grid, as when the control is detached, gives a null view, and that null view is
      // still passed on to PrepareDefaultStyleKey.
      ViewBase currentView = ( newGridControl != null ) ? newGridControl.GetView() : null;

      operatorEditor.PrepareDefaultStyleKey( currentView );
    }

  }
}
