/*
 * Defines a content control for editing one operand of a filter expression. It exposes the
 * selected operator, which binds two-way by default, and the list of available operators as
 * dependency properties. Like the logical operator editor, it listens for changes to the parent
 * grid property and picks its default style again from the new grid's view, or from a null view
 * when no grid is set.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.DataGrid.Converters;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
  public class FilterExpressionOperandEditor : ContentControl
  {
    public static readonly DependencyProperty FilterOperatorProperty
      = DependencyProperty.Register( "FilterOperator", typeof( object ), typeof( FilterExpressionOperandEditor ),
      new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault ) );
    
    /// <summary>
    /// No coercion ties FilterOperator to an entry of this list, so either property can be set on
    /// its own.
    /// </summary>
    public static readonly DependencyProperty FilterOperatorsProperty
      = DependencyProperty.Register( "FilterOperators", typeof( IList ), typeof( FilterExpressionOperandEditor ),
      new FrameworkPropertyMetadata( null ) );
    
    static FilterExpressionOperandEditor()
    {
      DefaultStyleKeyProperty.OverrideMetadata( typeof( FilterExpressionOperandEditor ), new FrameworkPropertyMetadata( typeof( FilterExpressionOperandEditor ) ) );
      DataGridControl.ParentDataGridControlPropertyKey.OverrideMetadata( typeof( FilterExpressionOperandEditor ), new FrameworkPropertyMetadata( OnParentDataGridControlChanged ) );
    }

    public object FilterOperator
    {
      get
      {
        return this.GetValue( FilterOperatorProperty );
      }
      set
      {
        this.SetValue( FilterOperatorProperty, value );
      }
    }

    public IList FilterOperators
    {
      get
      {
        return ( IList )this.GetValue( FilterOperatorsProperty );
      }
      set
      {
        this.SetValue( FilterOperatorsProperty, value );
      }
    }

    /// <summary>
    /// Virtual so derived editors can choose their own style key; the base version passes its own
    /// type and DefaultStyleKeyProperty along with the view.
    /// </summary>
    protected virtual void PrepareDefaultStyleKey( ViewBase view )
    {
      ViewBase.SetDefaultStyleKey( this, view, typeof( FilterExpressionOperandEditor ), DefaultStyleKeyProperty );
    }

    private static void OnParentDataGridControlChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      FilterExpressionOperandEditor operandEditor = sender as FilterExpressionOperandEditor;
      if( operandEditor == null )
        return;

      DataGridControl newGridControl = ( DataGridControl )e.NewValue;
      ViewBase currentView = ( newGridControl != null ) ? newGridControl.GetView() : null;

      operandEditor.PrepareDefaultStyleKey( currentView );
    }

  }
}
