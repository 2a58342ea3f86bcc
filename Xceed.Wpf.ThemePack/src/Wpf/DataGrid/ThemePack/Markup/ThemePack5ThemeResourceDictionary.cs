/*
 * Supplies the base URI for this theme pack's shared theme resources. It is computed once from the
 * assembly that declares this type and is cached in a static field shared by all instances.
 */
using System;
using System.Threading;
using Xceed.Wpf.Controls.Markup;

namespace Xceed.Wpf.DataGrid.ThemePack.Markup
{
  [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
  [System.ComponentModel.Browsable( false )]
  public sealed class ThemePack5ThemeResourceDictionary : SharedThemeResourceDictionary
  {
    #region Private Members

    private static Uri s_baseUri;

    #endregion Private Members

    protected override Uri GetBaseUri()
    {
      if( s_baseUri == null )
      {
        Uri newValue = CreateBaseUri( this.GetType().Assembly );
        // If several threads race here, only the first stored value is kept, so every caller gets
        // the same Uri.
        Interlocked.CompareExchange( ref s_baseUri, newValue, null );
      }

      return s_baseUri;
    }
  }
}
