/*
 * Saves and loads a whole project package at a path asynchronously, loading under TaskCriteria.
 */
using System.Threading.Tasks;
using Soltenor.Core.Tasks;

namespace Soltenor.Presentation.Projects.Packages.Interfaces
{
    public interface IProjectPackageService
    {
        Task SaveAsync(string projectPath);

        Task LoadAsync(string projectPath, TaskCriteria criteria);
    }
}
