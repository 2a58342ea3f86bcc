/*
 * Describes a filter operator by its type and its display text, and raises PropertyChanged when
 * either of them changes.
 */
using System;
using System.ComponentModel;
using Xceed.Utils;
using System.Linq.Expressions;

namespace Xceed.Wpf.DataGrid
{
  public class FilterExpressionOperatorDescription : INotifyPropertyChanged
  {
    internal static readonly string OperatorTypePropertyName
      = PropertyHelper.GetPropertyName<FilterExpressionOperatorDescription, Type>(
      o => o.OperatorType );
    private Type m_operatorType;
    public Type OperatorType
    {
      get
      {
        return m_operatorType;
      }
      set
      {
        // Assigning the current value does nothing, so assigning null to an unset instance passes;
        // once a type is stored, any different value, null included, throws.
        if( value == m_operatorType )
          return;

        if( m_operatorType != null )
          throw new InvalidOperationException( "The operator type can only be set once." );

        m_operatorType = value;
        this.OnPropertyChanged( OperatorTypePropertyName );
      }
    }

    internal static readonly string DescriptionPropertyName 
      = PropertyHelper.GetPropertyName<FilterExpressionOperatorDescription, string>(
      o => o.Description );
    /// <summary>
    /// Starts as an empty string rather than null, and assigning an equal string raises no
    /// notification.
    /// </summary>
    private string m_description = string.Empty;
    public string Description
    {
      get
      {
        return m_description;
      }
      set
      {
        if( value == m_description )
          return;

        m_description = value;
        this.OnPropertyChanged( DescriptionPropertyName );
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;
    protected virtual void OnPropertyChanged( string propertyName )
    {
      // Nothing is raised when no handler is subscribed.
      if( this.PropertyChanged == null )
        return;

      this.PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
    }
  }
}
