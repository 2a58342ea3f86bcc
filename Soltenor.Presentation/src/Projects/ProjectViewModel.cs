/*
 * Tracks whether the open project has unsaved settings changes and drives the window title and the
 * new, open, save, save-as and load commands through the injected project service. Event bus
 * messages and profile property changes feed a dirty flag and a cached profile-modified flag, and
 * ProjectTitle reads both. Project-changed messages go through a restartable one-shot timer that
 * raises the title change on the dispatcher, while load and profile notifications refresh the
 * title directly. Change messages that report a need to save are ignored until the idle-time
 * startup callback has run, and while an unload or load is in progress. Closing or loading a
 * project first prompts to save when changes are pending, and a failed load removes that path from
 * the recent list.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Soltenor.Core.AppSettings;
using Soltenor.Core.AppSettings.Implementations;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Mvvm;
using Soltenor.Core.Messaging;
using Soltenor.Core.Messages.Settings;
using System.Threading;
using Soltenor.Utilities.Logs;
using Soltenor.Presentation.CustomControls;
using Soltenor.Presentation.Projects.Services.Interfaces;
using Soltenor.Presentation.UI.Services.Interfaces;
using Soltenor.Core.Prism.Commands;
using Soltenor.Presentation.Profiles;
using Soltenor.Presentation.Resources;
using Soltenor.Utilities.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Soltenor.Presentation.Projects
{
    [Export]
    public class ProjectViewModel : ViewModelBase
    {
        private readonly IProjectService _projectService;
        private readonly IDialogService _dialogService;
        private readonly IMessageService _messageService;
        private readonly ProfileViewModel _profileViewModel;

        /// <summary>
        /// Set by project-changed messages and cleared on save, unload and the end of startup. It
        /// enables SaveCommand and, together with HasUnsavedWork, adds the "*" to the title and
        /// triggers the save prompt.
        /// </summary>
        private bool _isSettingsChanged;
        /// <summary>
        /// Stays false until the idle startup callback runs, so changes raised while the
        /// application starts do not mark the project dirty.
        /// </summary>
        private bool _initialStartupComplete;
        /// <summary>
        /// True only around Unload/LoadAsync, so messages raised by the service during that work
        /// cannot mark the fresh project dirty.
        /// </summary>
        private bool _isLoadingProject;
        /// <summary>
        /// Last value read from IsProfileModified. It is re-read only when the next field is true,
        /// and that field starts true so the first title read fetches it.
        /// </summary>
        private bool _profileModifiedCached;
        private bool _profileModifiedStale = true;

        private const int TitleRefreshDelayMs = 250;
        /// <summary>
        /// Each ScheduleTitleRefresh restarts this one-shot countdown, so a burst of change
        /// messages produces one title notification 250 ms after the last of them. The timer is
        /// created with Timeout.Infinite and does not fire until it is scheduled.
        /// </summary>
        private readonly Timer _titleRefreshTimer;

        public ICommand NewCommand { get; private set; }
        public ICommand OpenCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }
        public ICommand SaveAsCommand { get; private set; }
        public ICommand LoadCommand { get; private set; }

        private ObservableCollection<Project> _recentProjects;
        public ObservableCollection<Project> RecentProjects
        {
            get => _recentProjects;
            set => SetProperty(ref _recentProjects, value);
        }

        /// <summary>
        /// Builds "&lt;window title&gt; - &lt;project&gt;[*]" and appends " | &lt;profile&gt;[*][
        /// profile]" only when a profile is loaded, its name differs from the project name, and it
        /// is either modified or neither the default nor the blank profile. For example, an
        /// unmodified profile "Custom" on project "Demo" gives "… - Demo | Custom profile", and a
        /// modified default profile gives "… - Demo | &lt;default&gt;*" without the suffix.
        /// </summary>
        public string ProjectTitle
        {
            get
            {
                string marker = _isSettingsChanged && _projectService.HasUnsavedWork ? "*" : string.Empty;
                string project = $"{Resources.Main.MainWindowTitle} - {_projectService.CurrentProject.Name}{marker}";
                string profile = _profileViewModel.LoadedProfile;
                // The profile's modified state is queried only after something marked it stale, so
                // repeated title reads reuse the cached value.
                if (_profileModifiedStale)
                {
                    _profileModifiedCached = _profileViewModel.IsProfileModified;
                    _profileModifiedStale = false;
                }
                bool modified = _profileModifiedCached;
                if (!string.IsNullOrEmpty(profile)
                    && profile != _projectService.CurrentProject.Name && (modified || profile != HeaderMenu.DefaultProfile && profile != HeaderMenu.BlankProfile))
                {
                    bool baseline = profile == HeaderMenu.DefaultProfile || profile == HeaderMenu.BlankProfile;
                    project = $"{project} | {profile}{(modified ? "*" : string.Empty)}{(baseline ? string.Empty : " profile")}";
                }
                return project;
            }
        }

        [ImportingConstructor]
        public ProjectViewModel(
            IProjectService projectService,
            IDialogService dialogService,
            IAppSettingsService appSettingsService,
            IMessageService messageService,
            ProfileViewModel profileViewModel,
            IEventBus eventBus)
        {
            _projectService = projectService;
            _dialogService = dialogService;
            _messageService = messageService;
            _profileViewModel = profileViewModel;
            // The callback runs on a thread-pool thread, and RefreshTitleNow marshals the
            // notification to the dispatcher.
            _titleRefreshTimer = new Timer(_ => RefreshTitleNow(), null, Timeout.Infinite, Timeout.Infinite);

            // Unlike the two subscriptions below it, this one uses plain Subscribe. Its handler
            // only updates flags and schedules the delayed refresh.
            eventBus.Subscribe<ProjectChangedMessage>(this, OnProjectChanged);
            eventBus.SubscribeOnUIThread<ProjectLoadedMessage>(this, x => RefreshTitle());
            eventBus.SubscribeOnUIThread<ProfileLoadedMessage>(this, x => RefreshTitle());

            // Only changes to LoadedProfile or IsProfileModified refresh the title, and
            // RefreshTitle marks the cached modified flag stale before notifying.
            _profileViewModel.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(ProfileViewModel.LoadedProfile)
                    || e.PropertyName == nameof(ProfileViewModel.IsProfileModified))
                    RefreshTitle();
            };

            InitializeCommands();
            ReloadRecentProjectsList();

            // Runs at ApplicationIdle, after work queued at higher priority. It ends startup event
            // suppression, resets the profile baseline, discards any dirty state raised during
            // startup and only then enables change tracking. If Application.Current or its
            // Dispatcher is null, nothing here runs and change messages stay suppressed.
            Application.Current?.Dispatcher?.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                AppSettingEventSuppression.EndStartupSuppression();
                _profileViewModel.ResetBaseline();
                RefreshTitle();
                _isSettingsChanged = false;
                _initialStartupComplete = true;
            }));
        }

        private void InitializeCommands()
        {
            // The bool result of CloseProject is discarded here. SaveCommand can execute only
            // while the dirty flag is set.
            NewCommand = new RelayCommand(async () => await CloseProject());
            OpenCommand = new RelayCommand(OpenProject);
            SaveCommand = new RelayCommand(async () => await SaveProject(), () => _isSettingsChanged);
            SaveAsCommand = new RelayCommand(async () => await SaveAsProject());
            LoadCommand = new RelayCommand<Project>(LoadProject);
        }

        /// <summary>
        /// Exceptions from showing the dialog, or from the part of LoadProject that runs before its
        /// first await, are logged rather than shown.
        /// </summary>
        private void OpenProject()
        {
            var dialog = _dialogService.GetOpenProjectDialog();
            try
            {
                if (dialog.ShowDialog())
                {
                    LoadProject(new Project(dialog.FileName));
                }
            }
            catch (Exception ex)
            {
                CrashFileLogger.Log(ex, "ProjectViewModel.OpenProject.ShowDialog");
            }
        }

        /// <summary>
        /// Returns whether the project was closed, as decided by CheckProjectChanged. Saving
        /// happens before unloading, and a project that was never saved falls back to the Save As
        /// dialog.
        /// </summary>
        public async Task<bool> CloseProject(bool isApplicationShutdown = false)
        {
            ProjectClosedInfo info = CheckProjectChanged();

            if (info.ShouldSave)
            {
                await SaveProject();
            }

            if (info.ShouldClose)
            {
                _isLoadingProject = true;
                try
                {
                    _isSettingsChanged = false;
                    // During application shutdown this passes false to Unload, and otherwise true.
                    _projectService.Unload(!isApplicationShutdown);
                }
                finally
                {
                    _isLoadingProject = false;
                    // Cleared again after unloading, so the project ends up clean even when Unload
                    // raised change messages or threw.
                    _isSettingsChanged = false;
                }
            }

            return info.ShouldClose;
        }

        /// <summary>
        /// Prompts only when both the local dirty flag and the service report unsaved work. Cancel
        /// keeps the project open, Yes saves and closes, and any other answer closes without
        /// saving.
        /// </summary>
        private ProjectClosedInfo CheckProjectChanged()
        {
            ProjectClosedInfo info = new ProjectClosedInfo();

            if (_isSettingsChanged && _projectService.HasUnsavedWork)
            {
                MessageBoxResult result = _messageService.ShowSaveProjectMessage(_projectService.CurrentProject.Name);

                info.ShouldClose = result != MessageBoxResult.Cancel;
                info.ShouldSave = result == MessageBoxResult.Yes;
            }

            return info;
        }

        private async Task SaveProject()
        {
            if (_projectService.IsProjectLoaded)
            {
                // Cleared before the await, so change messages that arrive while saving can mark
                // the project dirty again.
                _isSettingsChanged = false;
                await _projectService.SaveAsync();
            }
            else
            {
                await SaveAsProject();
            }
        }

        /// <summary>
        /// The dialog is seeded with the current project name. Confirming saves to the chosen file
        /// and reloads the recent list. Cancelling changes nothing. Errors are logged, not shown to
        /// the user.
        /// </summary>
        private async Task SaveAsProject()
        {
            var dialog = _dialogService.GetSaveProjectDialog(_projectService.CurrentProject.Name);
            try
            {
                if (dialog.ShowDialog())
                {
                    _isSettingsChanged = false;
                    await _projectService.SaveAsync(dialog.FileName);
                    ReloadRecentProjectsList();
                }
            }
            catch (Exception ex)
            {
                CrashFileLogger.Log(ex, "ProjectViewModel.SaveAsProject.ShowDialog");
            }
        }

        /// <summary>
        /// Because this is async void, all failures are handled here. Any exception shows an
        /// open-failed message and drops the path from the recent projects. The recent list is
        /// reloaded in every case, including when the user cancels the prompt.
        /// </summary>
        private async void LoadProject(Project project)
        {
            try
            {
                ProjectClosedInfo info = CheckProjectChanged();

                if (info.ShouldClose)
                {
                    if (info.ShouldSave)
                    {
                        await SaveProject();
                    }
                    _isLoadingProject = true;
                    try
                    {
                        // Unloads with true, whereas CloseProject passes false during application
                        // shutdown.
                        _projectService.Unload(true);
                        _isSettingsChanged = false;
                        await _projectService.LoadAsync(project.Path, false);
                    }
                    finally
                    {
                        _isLoadingProject = false;
                        _isSettingsChanged = false;
                    }
                }
            }
            catch (Exception ex)
            {
                _messageService.ShowOpenProjectFailedMessage(project.Path, ex.Message);
                _projectService.RemoveInvalidProjectFromRecentList(project.Path);
            }
            finally
            {
                ReloadRecentProjectsList();
            }
        }

        private void ReloadRecentProjectsList()
        {
            // Replaces the whole collection so that SetProperty raises a change for the bindings.
            RecentProjects = _projectService.GetRecentProjects().AsObservable();
        }

        /// <summary>
        /// A message with NeedSave false always clears the dirty flag, while NeedSave true is
        /// ignored during startup or loading. For example, a NeedSave=true, SettingsAffected=false
        /// message during a load leaves the flag false, which equals prior, so the method returns
        /// without refreshing. SettingsAffected always forces a refresh and a re-read of the
        /// profile state.
        /// </summary>
        private void OnProjectChanged(ProjectChangedMessage message)
        {
            bool isChanged = message.NeedSave;
            bool suppressed = (!_initialStartupComplete && isChanged) || (_isLoadingProject && isChanged);
            bool prior = _isSettingsChanged;

            if (!suppressed)
            {
                _isSettingsChanged = isChanged;
            }

            if (message.SettingsAffected)
            {
                _profileModifiedStale = true;
            }
            else if (_isSettingsChanged == prior)
            {
                return;
            }

            ScheduleTitleRefresh();
        }

        /// <summary>
        /// Raises the notification immediately on the calling thread, which for the event bus
        /// handlers is the UI thread.
        /// </summary>
        private void RefreshTitle(bool settingsAffected = true)
        {
            if (settingsAffected)
            {
                _profileModifiedStale = true;
            }
            OnPropertyChanged(nameof(ProjectTitle));
        }

        private void ScheduleTitleRefresh()
        {
            _titleRefreshTimer.Change(TitleRefreshDelayMs, Timeout.Infinite);
        }

        /// <summary>
        /// Runs from the timer thread and posts the notification to the dispatcher. When no
        /// dispatcher exists or it is shutting down, the notification is raised directly on the
        /// timer thread.
        /// </summary>
        private void RefreshTitleNow()
        {
            Dispatcher dispatcher = Application.Current?.Dispatcher;
            if (dispatcher is null || dispatcher.HasShutdownStarted)
            {
                OnPropertyChanged(nameof(ProjectTitle));
                return;
            }

            dispatcher.BeginInvoke((Action)(() => OnPropertyChanged(nameof(ProjectTitle))));
        }
    }
}
