/*
 * Holds the open project and offers loading, unloading, saving and the recent-projects list to the
 * presentation layer. Loading runs the loader under a progress display. On failure it falls back
 * to Unload, which clears open files, error state and the current project, and can load the
 * default profile. Every assignment to CurrentProject publishes ProjectLoadedMessage, including
 * resets to the empty project. The service also handles the autosave timer's message: it saves a
 * loaded project when no load or unload is running, then marks the project as saved.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Messages.Options;
using Soltenor.Core.Messages.Settings;
using Soltenor.Core.Messaging;
using Soltenor.Core.Tasks;
using Soltenor.Core.Tasks.TaskProgress;
using Soltenor.Core.Tasks.TaskProgress.Service.Interfaces;
using Soltenor.Presentation.Profiles.Interfaces;
using Soltenor.Presentation.Projects.Services.Interfaces;
using Soltenor.Resources.Presentation;
using Soltenor.Utilities.Logs;
using Soltenor.Utilities.System;

namespace Soltenor.Presentation.Projects.Services.Implementations
{
    [Export(typeof(IProjectService))]
    internal class ProjectService : IProjectService
    {
        private readonly IProjectHistoryService _projectHistoryService;
        private readonly IProjectLoader _projectLoader;
        private readonly IProfileService _profileService;
        private readonly IBlFileService _blFileService;
        private readonly IErrorStateService _errorStateService;
        private readonly IProgressService _progressService;
        private readonly IEventBus _eventBus;
        private readonly ISystemUtils _systemUtils;

        /// <summary>
        /// The setter publishes on every assignment, even when the value is unchanged. The
        /// constructor writes the field directly, so nothing is published at creation.
        /// </summary>
        public Project CurrentProject
        {
            get => _currentProject;
            private set
            {
                _currentProject = value;
                _eventBus.Publish(ProjectLoadedMessage.Instance);
            }
        }

        /// <summary>
        /// Counts as loaded only if the project is not the shared empty instance and its file is
        /// still on disk. A project whose file was deleted after opening is not loaded, so the
        /// parameterless SaveAsync skips it.
        /// </summary>
        public bool IsProjectLoaded => !CurrentProject.Equals(Project.Empty) && CurrentProject.PhysicallyExists;

        /// <summary>
        /// True when the project file exists on disk or when any files are open, even if no project
        /// was saved yet.
        /// </summary>
        public bool HasUnsavedWork => CurrentProject.PhysicallyExists || _blFileService.GetAllFiles().Count > 0;

        /// <summary>
        /// Set during LoadAsync and Unload so that an autosave tick arriving in between does
        /// nothing.
        /// </summary>
        private bool _isLoading;
        private Project _currentProject;

        [ImportingConstructor]
        public ProjectService(IProjectHistoryService projectHistoryService, IProjectLoader projectLoader,
            IProfileService profileService, IBlFileService blFileService, IErrorStateService errorStateService, 
            IProgressService progressService, IProjectAutoSaveService projectAutoSaveService, IEventBus eventBus, 
            ISystemUtils systemUtils)
        {
            _projectHistoryService = projectHistoryService;
            _projectLoader = projectLoader;
            _profileService = profileService;
            _blFileService = blFileService;
            _errorStateService = errorStateService;
            _progressService = progressService;
            _eventBus = eventBus;
            _systemUtils = systemUtils;

            _eventBus.Subscribe<AutoSaveIntervalElapsedMessage>(this, x => AutoSave());

            // Starts from the shared empty project, so IsProjectLoaded is false until a load or
            // save succeeds.
            _currentProject = Project.New();
        }

        public async Task LoadAsync(string projectPath, bool setChanged)
        {
            _isLoading = true;
            var criteria = new TaskCriteria {ShouldRethrowExceptions = true};

            var isSuccessful = await _progressService.RunProgressAsync(_projectLoader.LoadAsync(projectPath, criteria), criteria,
                new ProgressOptions(UserMessages.LoadingFilesOnProjectLoadTopText));

            // The progress service reports whether the loader task completed; only then does the
            // current project switch to the new path.
            if (isSuccessful)
            {
                CurrentProject = new Project(projectPath);

                if (setChanged)
                {
                    // Lets the caller mark a freshly loaded project as needing a save right away.
                    _eventBus.Publish(new ProjectChangedMessage {NeedSave = true});
                }

                _eventBus.Publish(new ProfileLoadedMessage(CurrentProject.Name));
            }
            else
            {
                // On failure, the service resets to the empty project and the default profile.
                // Unload sets and clears the loading flag itself, and the line below clears it
                // again.
                Unload();
            }

            _isLoading = false;
        }

        public void Unload(bool loadDefaultProfile = true)
        {
            _isLoading = true;
            // Only an existing file has a lock to release, so the empty project skips the loader.
            if (CurrentProject.PhysicallyExists)
            {
                _projectLoader.Unload(CurrentProject.Path);
            }

            _blFileService.RemoveAllFiles();
            // Publishes ProjectLoadedMessage for the empty project as well.
            CurrentProject = Project.New();
            
            _errorStateService.Unload();

            if (loadDefaultProfile)
            {
                _profileService.LoadDefault();
            }

            _isLoading = false;
        }

        public async Task SaveAsync(string projectPath)
        {
            await _projectLoader.SaveAsync(projectPath);
            // Reassigning after the save switches the current project to the saved path, as in a
            // save to a new location, and publishes ProjectLoadedMessage.
            CurrentProject = new Project(projectPath);
        }

        public async Task SaveAsync()
        {
            if (IsProjectLoaded)
            {
                // Does nothing when no project is loaded, so an unsaved or deleted project is
                // never written here.
                await SaveAsync(CurrentProject.Path);
            }
        }

        public IEnumerable<Project> GetRecentProjects()
        {
            return _projectHistoryService.GetProjectsHistory();
        }

        public void RemoveInvalidProjectFromRecentList(string projectPath)
        {
            _projectHistoryService.RemoveProjectFromHistory(projectPath);
        }

        /// <summary>
        /// Because this method is async void, exceptions cannot reach the event bus caller; the
        /// catch below logs them instead.
        /// </summary>
        private async void AutoSave()
        {
            if(_isLoading)
            {
                return;
            }

            try
            {
                if (!IsProjectLoaded)
                {
                    return;
                }

                await SaveAsync();
                // Clears the unsaved flag only after a loaded project has been saved.
                _eventBus.Publish(new ProjectChangedMessage { NeedSave = false });
            }
            catch (System.Exception e)
            {
                CrashFileLogger.Log(e, "ProjectService.AutoSave");
            }
        }
    }
}
