/*
 * Project history keyed by path: list the projects, add a path, or remove one.
 */
using System.Collections.Generic;

namespace Soltenor.Presentation.Projects.Services.Interfaces
{
    public interface IProjectHistoryService
    {
        IEnumerable<Project> GetProjectsHistory();

        void AddProjectToHistory(string path);

        void RemoveProjectFromHistory(string projectPath);
    }
}
