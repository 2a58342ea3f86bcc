/*
 * One part of a project package, identified by Uri, loaded asynchronously from bytes and saved as
 * a ProjectPart.
 */
using System.Threading.Tasks;
using Soltenor.Core.Tasks;

namespace Soltenor.Presentation.Projects.Packages.Interfaces
{
    public interface IPackagePartService
    {
        string Uri { get; }

        Task LoadAsync(byte[] data, string projectPath, TaskCriteria criteria);

        Task<ProjectPart> SaveAsync(string projectPath);
    }
}
