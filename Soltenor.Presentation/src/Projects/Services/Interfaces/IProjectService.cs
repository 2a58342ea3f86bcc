/*
 * Owns the current project: whether one is loaded or has unsaved work, async load and save to its
 * own or a given path, unloading with a loadDefaultProfile flag defaulting to true, and
 * recent-project upkeep.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Soltenor.Presentation.Projects.Services.Interfaces
{
    public interface IProjectService
    {
        Project CurrentProject { get; }

        bool IsProjectLoaded { get; }

        bool HasUnsavedWork { get; }

        Task LoadAsync(string projectPath, bool setChanged = false);

        void Unload(bool loadDefaultProfile = true);

        Task SaveAsync();

        Task SaveAsync(string projectPath);

        IEnumerable<Project> GetRecentProjects();

        void RemoveInvalidProjectFromRecentList(string projectPath);
    }
}
