/*
 * Base for trace arguments. ToString formats with the invariant culture and turns a null result
 * into an empty string.
 */
using System.Globalization;

namespace Xceed.Wpf.DataGrid.Diagnostics
{
  internal abstract class DataGridTraceArg
  {
    protected abstract string FormatOutput( CultureInfo culture );

    public sealed override string ToString()
    {
      string formattedOutput = this.FormatOutput( CultureInfo.InvariantCulture );

      if( formattedOutput == null )
        return string.Empty;

      return formattedOutput;
    }
  }
}
