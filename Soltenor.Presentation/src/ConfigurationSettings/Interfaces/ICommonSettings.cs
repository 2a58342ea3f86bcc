/*
 * Common application settings: read-only company and application names, plus editable preferences
 * for tag mode, spaces, comments, segment font and wrapping, and a first-launch flag.
 */
namespace Soltenor.Presentation.ConfigurationSettings.Interfaces
{
    public interface ICommonSettings
    {
        string CompanyName { get; }

        string ApplicationName { get; }

        int TagMode { get; set; }

        bool ShowSpaces { get; set; }

        bool ShowComments { get; set; }

        bool IsFirstLaunch { get; set; }

        string SegmentFontFamily { get; set; }

        double SegmentFontSize { get; set; }

        bool WrapText { get; set; }
    }
}
