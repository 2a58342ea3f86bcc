/*
 * Declares the options read and written across the application: whether backups are kept and how
 * many copies, the TmxEditingName, the tag mode as a number, and how segments are shown (spaces,
 * comments, font and wrapping).
 */
namespace Soltenor.Core.CoreConfigSettings.Interfaces
{
    /// <summary>
    /// Machine-wide options kept in the application's user settings.
    /// </summary>
    public interface ICoreConfigSettings
    {
        bool IsBackupEnabled { get; set; }
        int BackupCopiesCount { get; set; }
        string TmxEditingName { get; set; }
        int TagMode { get; set; }
        bool ShowSpaces { get; set; }
        bool ShowComments { get; set; }
        string SegmentFontFamily { get; set; }
        double SegmentFontSize { get; set; }
        bool WrapText { get; set; }
    }
}
