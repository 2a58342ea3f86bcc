/*
 * Contract for checking whether Soltenor is installed and locating its installation and
 * application data paths.
 */
namespace Soltenor.Plugin.Services
{
    public interface IRegistryPluginService
    {
        bool IsSoltenorInstalled();
        string GetSoltenorApplicationDataPath();
        string GetSoltenorInstallationPath();
    }
}
