namespace Xceed.Wpf.DataGrid.Export
{
  // defines a minimal interface to provide to the export engine in order to export a group level
  internal class ExportGroupLevelDescription
  {
    /// <summary>
    /// groupLevelDescription must not be null. FieldName is read once here and keeps the value the
    /// source had at construction.
    /// </summary>
    internal ExportGroupLevelDescription( GroupLevelDescription groupLevelDescription )
    {
      this.FieldName = groupLevelDescription.FieldName;
      this.SourceGroupLevelDescription = groupLevelDescription;
    }

    internal string FieldName
    {
      get;
      private set;
    }

    internal GroupLevelDescription SourceGroupLevelDescription
    {
      get;
      private set;
    }
  }
}
