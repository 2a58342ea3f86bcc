/*
 * Reads and writes settings containers as profile files or byte arrays; Snapshot also returns
 * bytes but is a separate operation from Save.
 */
using Soltenor.Core.AppSettings.Interfaces;

namespace Soltenor.Presentation.Profiles.Interfaces
{
    public interface IProfileLoader
    {
        ISettingsContainer Load(string path);

        ISettingsContainer Load(byte[] data);

        void Save(ISettingsContainer settingsContainer, string path);

        byte[] Save(ISettingsContainer settingsContainer);

        byte[] Snapshot(ISettingsContainer settingsContainer);
    }
}
