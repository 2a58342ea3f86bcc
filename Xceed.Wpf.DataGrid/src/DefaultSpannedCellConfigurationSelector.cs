/*
 * Picks a content template, template selector and string format that a spanned cell built from
 * several cell fragments can share. SelectConfiguration reads these three settings from the first
 * fragment's cell. It keeps them only if every later fragment's cell holds the same three settings
 * and has content of a compatible type; any mismatch drops all three. If nothing is kept, it asks
 * the generic template selector for a template, using the container given at construction. The
 * result is null when that yields nothing too. IsSameContentType and IsNullableType decide type
 * compatibility; null content matches any reference type.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.DataGrid
{
  internal sealed class DefaultSpannedCellConfigurationSelector : SpannedCellConfigurationSelector
  {
    /// <summary>
    /// Container handed to the generic template selector in the fallback; when it is null the
    /// fallback is skipped and SelectConfiguration can return null.
    /// </summary>
    private readonly DependencyObject m_container;

    internal DefaultSpannedCellConfigurationSelector( DependencyObject container )
    {
      m_container = container;
    }

    public override ISpannedCellConfiguration SelectConfiguration( object content, IEnumerable<SpannedCellFragment> fragments )
    {
      SpannedCellConfiguration configuration = null;

      if( fragments != null )
      {
        using( IEnumerator<SpannedCellFragment> fragmentsEnumerator = fragments.GetEnumerator() )
        {
          // A null or empty fragment sequence skips the shared-settings check and goes straight to
          // the fallback.
          if( fragmentsEnumerator.MoveNext() )
          {
            Cell cell = fragmentsEnumerator.Current.Cell;

            DataTemplate cachedContentTemplate = null;
            DataTemplateSelector cachedContentTemplateSelector = null;
            string cachedContentStringFormat = null;

            // The first cell's content must already be compatible with the spanned content, or no
            // settings are taken from the fragments at all.
            if( DefaultSpannedCellConfigurationSelector.IsSameContentType( content, cell.Content ) )
            {
              cachedContentTemplate = cell.CoercedContentTemplate;
              cachedContentTemplateSelector = cell.ContentTemplateSelector;
              cachedContentStringFormat = cell.ContentStringFormat;

              while( fragmentsEnumerator.MoveNext() )
              {
                cell = fragmentsEnumerator.Current.Cell;

                DataTemplate contentTemplate = cell.CoercedContentTemplate;
                DataTemplateSelector contentTemplateSelector = cell.ContentTemplateSelector;
                string contentStringFormat = cell.ContentStringFormat;

                // Template and selector are compared by reference, the string format by string
                // value. For example, two cells with the same template but formats "C2" and "N0"
                // clear all three cached settings.
                if( ( cachedContentTemplate != contentTemplate ) ||
                    ( cachedContentTemplateSelector != contentTemplateSelector ) ||
                    ( cachedContentStringFormat != contentStringFormat ) ||
                    ( !DefaultSpannedCellConfigurationSelector.IsSameContentType( content, cell.Content ) ) )
                {
                  cachedContentTemplate = null;
                  cachedContentTemplateSelector = null;
                  cachedContentStringFormat = null;
                  break;
                }
              }

              // All three are still null when the first cell set none of them, so no configuration
              // is built even if every fragment agrees.
              if( ( cachedContentTemplate != null ) || ( cachedContentTemplateSelector != null ) || ( cachedContentStringFormat != null ) )
              {
                configuration = new SpannedCellConfiguration();
                configuration.ContentTemplate = cachedContentTemplate;
                configuration.ContentTemplateSelector = cachedContentTemplateSelector;
                configuration.ContentStringFormat = cachedContentStringFormat;
              }
            }
          }
        }
      }

      if( ( configuration == null ) && ( m_container != null ) )
      {
        DataTemplate contentTemplate = GenericContentTemplateSelector.Instance.SelectTemplate( content, m_container );

        if( contentTemplate != null )
        {
          configuration = new SpannedCellConfiguration();
          configuration.ContentTemplate = contentTemplate;
        }
      }

      return configuration;
    }

    private static bool IsSameContentType( object x, object y )
    {
      Type xType = ( x != null ) ? x.GetType() : null;
      Type yType = ( y != null ) ? y.GetType() : null;

      // Example: int against int is true, int against long is false, a string against null is true
      // because string is a reference type, and an int against null is false.
      if( xType == yType )
        return true;

      if( xType == null )
        return DefaultSpannedCellConfigurationSelector.IsNullableType( yType );

      if( yType == null )
        return DefaultSpannedCellConfigurationSelector.IsNullableType( xType );

      // Types related by inheritance in either direction count as the same, e.g. object content
      // against string content.
      return ( xType.IsAssignableFrom( yType ) ) || ( yType.IsAssignableFrom( xType ) );
    }

    private static bool IsNullableType( Type type )
    {
      return ( !type.IsValueType )
          || ( type.IsGenericType && ( type.GetGenericTypeDefinition() == typeof( Nullable<> ) ) );
    }
  }
}
