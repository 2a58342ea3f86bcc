/*
 * Turns the XceedSource string, written as "assembly;path", into a resource reference that names
 * an exact assembly build, and assigns it to Source so WPF loads the dictionary from there. The
 * assembly version and public key token are inserted between the two parts.
 */
using System;
using System.Windows;

namespace Xceed.Utils.Wpf.Markup
{
  [System.ComponentModel.Browsable(false)]
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public sealed class XceedResourceDictionary : ResourceDictionary
  {
    #region XceedSource Private Members

    private string m_xceedSource = string.Empty;

    #endregion XceedSource Private Members

    #region XceedSource Public Properties

    public string XceedSource
    {
      get
      {
        return m_xceedSource;
      }
      set
      {
        if( value == null )
        {
          throw new ArgumentNullException( "XceedSource" );
        }

        m_xceedSource = value;

        // The count of 2 splits only at the first ';', so any later ';' stays inside the second
        // part.
        string[] parts = m_xceedSource.Split( new char[] { ';' }, 2, StringSplitOptions.RemoveEmptyEntries );

        // A value without any ';' gives one part and is rejected, but it has already been stored
        // in m_xceedSource.
        if( parts.Length != 2 )
        {
          throw new ArgumentException( "Invalid URI format.", "XceedSource" );
        }

        // For example, "Asm;component/a.xaml" becomes "Asm;V" + Version + ";" + token +
        // ";component/a.xaml".
        string correctedUri = parts[ 0 ] + ";V" + _XceedVersionInfo.Version + ";" + _XceedVersionInfo.PublicKeyToken + ";" + parts[ 1 ];

        this.Source = new Uri( correctedUri, UriKind.RelativeOrAbsolute );
      }
    }

    #endregion XceedSource Public Properties
  }
}
