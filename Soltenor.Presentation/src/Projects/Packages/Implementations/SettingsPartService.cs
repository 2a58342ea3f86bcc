/*
 * Stores the settings in force as the project's settings part, using the profile loader's
 * serialization in both directions. Saving serializes the settings service's current settings.
 * Loading parses the bytes into settings and loads them into the service, replacing what was in
 * force.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Tasks;
using Soltenor.Presentation.Profiles.Interfaces;
using Soltenor.Presentation.Projects.Packages.Interfaces;

namespace Soltenor.Presentation.Projects.Packages.Implementations
{
    /// <summary>
    /// The project's settings: the profile in force, as a profile file writes it.
    /// </summary>
    [Export]
    internal class SettingsPartService : IPackagePartService
    {
        private readonly IAppSettingsService _settingsService;
        private readonly IProfileLoader _profileLoader;

        [ImportingConstructor]
        public SettingsPartService(IAppSettingsService settingsService, IProfileLoader profileLoader)
        {
            _settingsService = settingsService;
            _profileLoader = profileLoader;
        }

        public string Uri => "/settings.json";

        public Task LoadAsync(byte[] data, string projectPath, TaskCriteria criteria)
        {
            // This replaces the running settings as a side effect, which is why the factory loads
            // this part before the files.
            _settingsService.Load(_profileLoader.Load(data));
            return Task.CompletedTask;
        }

        public Task<ProjectPart> SaveAsync(string projectPath)
        {
            return Task.FromResult(new ProjectPart { Uri = Uri, ContentType = "application/json", Data = _profileLoader.Save(_settingsService.Settings) });
        }
    }
}
