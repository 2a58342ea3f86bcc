/*
 * Loads and saves a project at a path asynchronously, loading under TaskCriteria, and unloads one
 * by path.
 */
using System.Threading.Tasks;
using Soltenor.Core.Tasks;

namespace Soltenor.Presentation.Projects.Services.Interfaces
{
    public interface IProjectLoader
    {
        Task LoadAsync(string projectPath, TaskCriteria criteria);

        Task SaveAsync(string projectPath);

        void Unload(string projectPath);
    }
}
