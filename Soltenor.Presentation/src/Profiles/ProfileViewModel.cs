/*
 * Exposes profile commands to the view, passes each one to IProfileService, and then refreshes the
 * bound RecentProfiles list and LoadedProfile name so the view matches the service. The
 * constructor builds the commands, fills the recent list and shows the default profile label.
 * After that, the name also follows ProfileLoadedMessage events from the event bus. Import and
 * export run through file dialogs and turn any exception into a user error message. Loading a
 * recent entry logs failures and removes entries whose file no longer exists.
 */
using System;
using System.Windows.Input;
using Soltenor.Core.Mvvm;
using Soltenor.Presentation.Profiles.Interfaces;
using Soltenor.Utilities.System;
using Soltenor.Core.Prism.Commands;
using System.ComponentModel.Composition;
using Soltenor.Presentation.Resources;
using System.Collections.ObjectModel;
using System.Linq;
using Soltenor.Utilities.Extensions;
using Soltenor.Presentation.UI.Services.Interfaces;
using Soltenor.Resources.Presentation;
using Soltenor.Utilities.Logs;
using Soltenor.Core.Messaging;
using Soltenor.Core.Messages.Settings;

namespace Soltenor.Presentation.Profiles {
    [Export]
    public class ProfileViewModel : ViewModelBase {
        private readonly IProfileService _profileService;
        private readonly IDialogService _dialogService;
        private readonly IMessageService _messageService;
        private readonly ISystemUtils _systemUtils;

        /// <summary>
        /// Each reload replaces this collection as a whole instead of changing it in place, and
        /// SetProperty raises the change notification for the new instance.
        /// </summary>
        private ObservableCollection<Profile> _recentProfiles;
        /// <summary>
        /// Holds a display label, not a path: a resource string, a recent entry's name, or the name
        /// from a ProfileLoadedMessage.
        /// </summary>
        private string _loadedProfile;

        public ICommand ImportCommand { get; private set; }
        public ICommand ExportCommand { get; private set; }
        public ICommand ClearCommand { get; private set; }
        public ICommand LoadDefaultCommand { get; private set; }
        public ICommand SetAsDefaultCommand { get; private set; }
        public ICommand LoadCommand { get; private set; }

        public ObservableCollection<Profile> RecentProfiles {
            get { return _recentProfiles; }
            set { SetProperty(ref _recentProfiles, value); }
        }

        public string LoadedProfile {
            get { return _loadedProfile; }
            set { SetProperty(ref _loadedProfile, value); }
        }

        /// <summary>
        /// Reads the service on every get and raises no notification of its own, so callers that
        /// change the baseline must raise it, as ResetBaseline does.
        /// </summary>
        public bool IsProfileModified => _profileService.IsProfileModified;

        public void ResetBaseline() {
            _profileService.ResetBaseline();
            OnPropertyChanged(nameof(IsProfileModified));
        }

        [ImportingConstructor]
        public ProfileViewModel(IProfileService profileService, IDialogService dialogService, IMessageService messageService, ISystemUtils systemUtils, IEventBus eventBus) {
            _profileService = profileService;
            _dialogService = dialogService;
            _messageService = messageService;
            _systemUtils = systemUtils;

            InitializeCommands();

            ReloadRecentList();
            LoadedProfile = HeaderMenu.DefaultProfile;

            // Keeps the label in step when a profile is loaded by code outside this view model.
            eventBus.Subscribe<ProfileLoadedMessage>(this, m => LoadedProfile = m.Name);
        }

        private void InitializeCommands() {
            ImportCommand = new RelayCommand(ImportProfile);
            ExportCommand = new RelayCommand(ExportProfile);
            ClearCommand = new RelayCommand(ClearProfile);
            LoadDefaultCommand = new RelayCommand(LoadDefault);
            SetAsDefaultCommand = new RelayCommand(SetProfileAsDefault);
            LoadCommand = new RelayCommand<Profile>(LoadProfile);
        }

        private void ImportProfile() {
            try {
                var dialog = _dialogService.GetImportProfileDialog();
                var imported = dialog.ShowDialog();
                if (imported) {
                    _profileService.Import(dialog.FileName);
                }


                // Runs even when the dialog is cancelled; the displayed name is only reset to the
                // first recent entry after an import.
                ReloadRecentList();

                // On an empty recent list FirstOrDefault returns null, so the label falls back to
                // the default profile name.
                var lastProfile = RecentProfiles.FirstOrDefault();
                if (imported) {
                    LoadedProfile = lastProfile != null ? lastProfile.Name : HeaderMenu.DefaultProfile;
                }
            } catch {
                _messageService.ShowErrorMessage(UserMessages.CannotImportProfile);
            }
        }

        private void ExportProfile() {
            try {
                var dialog = _dialogService.GetExportProfileDialog(null);
                if (dialog.ShowDialog()) {
                    _profileService.Export(dialog.FileName);
                }

                // The list is refreshed even when the dialog is cancelled; export never changes
                // the loaded label.
                ReloadRecentList();
            } catch {
                _messageService.ShowErrorMessage(UserMessages.CannotExportProfile);
            }
        }

        private void ClearProfile() {
            _profileService.Clear();
            // Uses the blank label rather than the default one, so the view can tell a cleared
            // profile from a default load.
            LoadedProfile = HeaderMenu.BlankProfile;
        }

        private void LoadDefault() {
            _profileService.LoadDefault();
            LoadedProfile = HeaderMenu.DefaultProfile;
        }

        private void SetProfileAsDefault() {
            // LoadedProfile is left as it is, because the current profile stays loaded.
            _profileService.SetAsDefault();
        }

        private void LoadProfile(Profile profile) {
            try {
                _profileService.Load(profile.Path, false, true);
                LoadedProfile = profile.Name;
            } catch (Exception e) {
                CrashFileLogger.Log(e, $"ProfileViewModel.LoadProfile: {profile.Path}");
                _messageService.ShowErrorMessage(Presentation.Resources.Main.ProfileLoadingError);
            }

            // Runs after both success and failure, so a recent entry whose file is gone is removed
            // even though its load just failed.
            if (!_systemUtils.File.Exists(profile.Path)) {
                _profileService.RemoveInvalidProfileFromRecentList(profile.Path);
            }

            ReloadRecentList();
        }

        private void ReloadRecentList() {
            // Called after every command that can change the recent list, so the bound list is
            // rebuilt from the service each time.
            RecentProfiles = _profileService.GetRecentProfiles().AsObservable();
        }

    }
}
