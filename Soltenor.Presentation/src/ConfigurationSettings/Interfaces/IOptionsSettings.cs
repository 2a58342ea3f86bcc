/*
 * User options for backups, auto-save, interface language, hidden-symbol colour, report theme and
 * export, mapping dialog, software rendering and measurement languages.
 */
using System.Windows.Media;

namespace Soltenor.Presentation.ConfigurationSettings.Interfaces
{
    public interface IOptionsSettings
    {
        bool IsBackupEnabled { get; set; }

        int BackupCopiesCount { get; set; }

        string TmxEditingName { get; set; }

        bool AutoSaveEnabled { get; set; }

        int AutoSaveTimeInterval { get; set; }

        string UiLanguage { get; set; }

        uint HiddenSymbolsColorCode { get; set; }

        /// <summary>
        /// Read-only Color beside the writable uint HiddenSymbolsColorCode; only the code can be
        /// assigned.
        /// </summary>
        Color HiddenSymbolsColor { get; }

        string ReportTheme { get; set; }

        bool OpenReportAfterExport { get; set; }

        bool AlwaysShowMappingDialog { get; set; }

        bool UseSoftwareRendering { get; set; }

        string MeasurementSourceLanguageCode { get; set; }

        string MeasurementTargetLanguageCode { get; set; }
    }
}
