// Stand-in for the Xceed DataGrid user settings (Xceed.Wpf.DataGrid.Settings): the column layout a
// grid saves and loads, kept in a form XmlSerializer writes.
using System;
using System.Collections.Generic;

namespace Xceed.Wpf.DataGrid.Settings
{
    /// <summary>Which parts of the layout SaveUserSettings and LoadUserSettings carry.</summary>
    [Flags]
    public enum UserSettings
    {
        None = 0,
        SaveColumnWidths = 16,
        SaveColumnPositions = 256,
    }

    public class SettingsRepository
    {
        public List<ColumnSettings> Columns { get; set; } = new List<ColumnSettings>();
    }

    public class ColumnSettings
    {
        public string FieldName { get; set; }
        public double? Width { get; set; }
        public ColumnWidthUnitType WidthUnitType { get; set; }
        public bool? Visible { get; set; }
        public int? VisiblePosition { get; set; }
    }
}
