/*
 * Remembers the main window's size, position and WindowState, and the report window's size and
 * position, all as integers.
 */
using System.Windows;

namespace Soltenor.Presentation.ConfigurationSettings.Interfaces
{
    public interface IWindowStatesSettings
    {
        int MainWindowWidth { get; set; }

        int MainWindowHeight { get; set; }

        int MainWindowLeft { get; set; }

        int MainWindowTop { get; set; }

        WindowState WindowsState { get; set; }

        int ReportWindowWidth { get; set; }

        int ReportWindowHeight { get; set; }

        int ReportWindowLeft { get; set; }

        int ReportWindowTop { get; set; }
    }
}
