/*
 * Saves, loads and removes report grid layouts as Xceed DataGrid SettingsRepository objects keyed
 * by grid name, with an asynchronous save variant.
 */
using System.Threading.Tasks;
using Xceed.Wpf.DataGrid.Settings;

namespace Soltenor.Presentation.ConfigurationSettings.Interfaces
{
    public interface IReportGridLayoutService
    {
        void SaveLayout(string gridName, SettingsRepository layoutData);

        Task SaveLayoutAsync(string gridName, SettingsRepository layoutData);

        SettingsRepository LoadLayout(string gridName);

        void RemoveLayoutData(string gridName);
    }
}
