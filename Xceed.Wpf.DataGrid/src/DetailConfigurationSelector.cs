/*
 * Base selector whose default returns default( DetailConfiguration ) for every relation unless a
 * subclass overrides it.
 */
namespace Xceed.Wpf.DataGrid
{
  public abstract class DetailConfigurationSelector
  {
    public virtual DetailConfiguration SelectDetailConfiguration( string relationName, DataGridDetailDescription dataGridDetailDescription )
    {
      return default( DetailConfiguration );
    }
  }
}
