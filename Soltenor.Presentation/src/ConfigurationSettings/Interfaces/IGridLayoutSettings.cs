/*
 * Persists grid layouts as raw bytes keyed by grid name, with synchronous and asynchronous save,
 * restore as a stream, and removal.
 */
using System.IO;
using System.Threading.Tasks;

namespace Soltenor.Presentation.ConfigurationSettings.Interfaces
{
    public interface IGridLayoutSettings
    {
        void SaveLayout(string gridName, byte[] layoutData);

        Task SaveLayoutAsync(string gridName, byte[] layoutData);

        Stream RestoreLayout(string gridName);

        void RemoveLayoutData(string gridName);
    }
}
