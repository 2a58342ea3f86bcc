/*
 * Performs the file-level steps of opening and saving a project. The package service reads or
 * writes the project contents. The file lock service holds a lock on the project file while it is
 * open. Each load or save that completes moves the path to the front of the recent-projects
 * history, and Unload only releases the lock.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Tasks;
using Soltenor.Presentation.Projects.Packages.Interfaces;
using Soltenor.Presentation.Projects.Services.Interfaces;

namespace Soltenor.Presentation.Projects.Services.Implementations
{
    [Export(typeof(IProjectLoader))]
    internal class ProjectLoader : IProjectLoader
    {
        private readonly IProjectHistoryService _projectHistoryService;
        private readonly IProjectPackageService _projectPackageService;
        private readonly IFileLockService _fileLockService;

        [ImportingConstructor]
        public ProjectLoader(IProjectHistoryService projectHistoryService, IProjectPackageService projectPackageService, 
            IFileLockService fileLockService)
        {
            _projectHistoryService = projectHistoryService;
            _projectPackageService = projectPackageService;
            _fileLockService = fileLockService;
        }

        public async Task LoadAsync(string projectPath, TaskCriteria criteria)
        {
            // The lock and the history entry follow a completed load; if loading throws, the file
            // stays unlocked and the history is unchanged.
            await _projectPackageService.LoadAsync(projectPath, criteria);
            _fileLockService.Lock(projectPath);

            _projectHistoryService.AddProjectToHistory(projectPath);
        }

        public async Task SaveAsync(string projectPath)
        {
            // Unlocks the file first so the package service can write to it, then locks it again.
            // If saving throws, the file stays unlocked and the history is unchanged.
            _fileLockService.Unlock(projectPath);
            await _projectPackageService.SaveAsync(projectPath);
            _fileLockService.Lock(projectPath);

            _projectHistoryService.AddProjectToHistory(projectPath);
        }

        public void Unload(string projectPath)
        {
            _fileLockService.Unlock(projectPath);
        }
    }
}
