/*
 * Drives a WPF window that signs in to a cloud service, lists its projects and files, and
 * downloads the chosen files into the file service with their languages set. CloudType must be
 * assigned first: that creates the provider through the factory and picks which credential fields
 * are visible, and every command afterwards calls that provider. The usual path is
 * LoadCredentials, then SignIn, then LoadProjects or GetProject to fill CloudProjects, then
 * selecting a project, which loads its files into SelectedProjectFiles, then Download. SignIn,
 * LoadProjects, GetProject and Download share one cancellation source, so starting any of them
 * cancels the one before; file loading for the selected project has its own. Flags such as
 * IsUiEnabled and IsDownloadEnabled are computed on read, so each setter that feeds them raises
 * their notifications by hand.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using DevExpress.Mvvm.Native;
using CommonServiceLocator;
using Soltenor.CloudIntegration;
using Soltenor.CloudIntegration.Provider;
using Soltenor.CloudIntegration.Services;
using Soltenor.Core.Data.Files;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Core.Data.Files.FileContainers.Interfaces;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Mvvm;
using Soltenor.Core.Prism.Commands;
using Soltenor.Presentation.Resources;
using Soltenor.Presentation.UI.Services.Interfaces;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.Logs;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Presentation.CloudIntegration.ViewModels
{
    using CloudIntegration = Soltenor.Presentation.Resources.CloudIntegration;

    [ Export ]
    public class CloudWindowViewModel : ViewModelBase
    {
        #region Private fields
        private readonly ICloudProviderFactory       _cloudProviderFactory;
        private readonly IBlFileService              _blFileService;
        private readonly IMessageService             _messageService;
        private readonly ICloudCredentialsService _cloudCredentialsService;
        private readonly ILanguageService            _languageService;
        /// <summary>
        /// Null until CloudType is first set. SignIn, LoadProjects, GetProject, Download and file
        /// loading all call it, so CloudType must be assigned before any command runs. The factory
        /// replaces it whenever CloudType changes.
        /// </summary>
        private          ICloudProvider              _cloudProvider;
        /// <summary>
        /// Holds the cloud types that completed a successful SignIn during this view model's
        /// lifetime. Only the keys matter, since every stored value is true. LoadCredentials signs
        /// in automatically only for types found here, and OnWindowClosing does not clear it.
        /// </summary>
        private readonly Dictionary<CloudType, bool> _initialized;
        
        // Cancellation tokens for async operations
        private          CancellationTokenSource?     _operationCts;
        /// <summary>
        /// _operationCts is shared by SignIn, LoadProjects, GetProject and Download: each cancels
        /// the current source and replaces it, and CancelCommand cancels whichever one is current.
        /// This second source belongs only to LoadFilesForSelectedProject. Changing the selected
        /// project therefore never cancels those operations, and CancelCommand never stops a file
        /// load.
        /// </summary>
        private          CancellationTokenSource?     _loadFilesCts;
        #endregion

        #region Public Properties

        /// <summary>
        /// Null until the first assignment, so the getter reports default(CloudType) and
        /// IsMemsourceCloud stays false until a type is chosen.
        /// </summary>
        private CloudType? _cloudType;

        public CloudType CloudType
        {
            get => _cloudType ?? default;
            set
            {
                // Looks up the display name on every assignment, even an unchanged one. No change
                // notification is raised for CloudTypeName.
                CloudTypeName = CloudTypeStruct.CTDictionary[ value ];

                // On the first assignment the HasValue check short-circuits: SetProperty is
                // skipped and no CloudType notification fires, but the provider and field
                // visibility are still set up. Later assignments enter only when SetProperty
                // reports a real change, so setting the same type again keeps the existing
                // provider.
                if ( !_cloudType.HasValue || SetProperty( ref _cloudType, value ) )
                {
                    // Needed for the first-assignment branch, where SetProperty never stored the
                    // value. On later changes it repeats what SetProperty already wrote.
                    _cloudType = value;
                    OnPropertyChanged( nameof(IsMemsourceCloud) );
                    _cloudProvider = _cloudProviderFactory.Create( value );
                    // Throws ArgumentOutOfRangeException for any type without a case there, after
                    // the field and provider have already been updated.
                    SetCloudAuthParameterVisibility( value );
                }
            }
        }

        public bool IsMemsourceCloud => _cloudType == CloudType.MemsourceCloud;

        public string CloudTypeName { get; private set; }

        public CloudServer[] AvailableServers { get; private set; }

        /// <summary>
        /// Assigned only in the constructor. Every loader clears or appends to this same instance
        /// rather than replacing it.
        /// </summary>
        public ObservableCollection<CloudProject> CloudProjects { get; set; }

        private string? _projectSearchText;
        /// <summary>
        /// Applied locally by FilteredCloudProjects. ProjectFilterText is different: it is sent to
        /// the provider when projects are loaded.
        /// </summary>
        public string? ProjectSearchText
        {
            get => _projectSearchText;
            set
            {
                if ( SetProperty( ref _projectSearchText, value ) )
                {
                    OnPropertyChanged( nameof(FilteredCloudProjects) );
                    OnPropertyChanged( nameof(HasProjects) );
                }
            }
        }

        /// <summary>
        /// Recomputed on every read. A non-blank search keeps only projects whose name contains the
        /// text, ignoring case, and drops unnamed ones; the result is then sorted by name, ignoring
        /// case. For example, search "doc" keeps "Docs EN" and "my-doc" and drops "Guide".
        /// </summary>
        public IEnumerable<CloudProject> FilteredCloudProjects =>
            ( !string.IsNullOrWhiteSpace( ProjectSearchText )
                ? CloudProjects.Where( p => p.Name != null && p.Name.IndexOf( ProjectSearchText, StringComparison.OrdinalIgnoreCase ) >= 0 )
                : CloudProjects )
            .OrderBy( p => p.Name, StringComparer.OrdinalIgnoreCase );


        private string? _fileSearchText;
        public string? FileSearchText
        {
            get => _fileSearchText;
            set
            {
                if ( SetProperty( ref _fileSearchText, value ) )
                {
                    OnPropertyChanged( nameof(FilteredSelectedProjectFiles) );
                    OnPropertyChanged( nameof(HasFiles) );
                }
            }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so each null check guards only its own IndexOf. A file
        /// matches when its name, source language or target language contains the text. For
        /// example, search "de" keeps a file named "intro.txt" whose TargetLang is "de-DE".
        /// </summary>
        public IEnumerable<CloudFile> FilteredSelectedProjectFiles =>
            ( !string.IsNullOrWhiteSpace( FileSearchText )
                ? SelectedProjectFiles.Where( f => f.Name != null && f.Name.IndexOf( FileSearchText, StringComparison.OrdinalIgnoreCase ) >= 0 ||
                                                   f.SourceLang != null && f.SourceLang.IndexOf( FileSearchText, StringComparison.OrdinalIgnoreCase ) >= 0 ||
                                                   f.TargetLang != null && f.TargetLang.IndexOf( FileSearchText, StringComparison.OrdinalIgnoreCase ) >= 0 )
                : SelectedProjectFiles )
            .OrderBy( f => f.Name, StringComparer.OrdinalIgnoreCase );

        /// <summary>
        /// Tests the unfiltered collection, so it stays true even when a search hides every
        /// project.
        /// </summary>
        public bool HasProjects => CloudProjects != null && CloudProjects.Any();

        public bool HasFiles => SelectedProjectFiles != null && SelectedProjectFiles.Any();

        private bool _hasEverLoadedProjects;
        /// <summary>
        /// Set to true only after a successful project load in LoadProjects or SignIn. Nothing in
        /// this class sets it back, including OnWindowClosing.
        /// </summary>
        public bool HasEverLoadedProjects
        {
            get => _hasEverLoadedProjects;
            private set => SetProperty( ref _hasEverLoadedProjects, value );
        }

        public ICommand SignInCommand { get; private set; }

        public ICommand GetProjectCommand { get; private set; }

        public ICommand LoadProjectsCommand { get; private set; }

        public ICommand DownloadCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        private CloudAuthParameter _cloudAuthParameter;

        public CloudAuthParameter CloudAuthParameter
        {
            get => _cloudAuthParameter;
            set => SetProperty( ref _cloudAuthParameter, value );
        }

        private bool _isApiTokenAuthActive;

        /// <summary>
        /// This property and IsUsernamePasswordAuthActive form a radio pair over the single
        /// _isApiTokenAuthActive flag. Setting true on the inactive side flips the flag and
        /// notifies both properties. Setting false leaves the flag alone and only re-raises this
        /// property's notification when the flag is set. SignIn copies the flag into
        /// PreferApiTokenAuth.
        /// </summary>
        public bool IsApiTokenAuthActive
        {
            get => _isApiTokenAuthActive;
            set
            {
                if ( value && !_isApiTokenAuthActive )
                {
                    _isApiTokenAuthActive = true;
                    OnPropertyChanged( nameof(IsApiTokenAuthActive) );
                    OnPropertyChanged( nameof(IsUsernamePasswordAuthActive) );
                }
                else if ( !value && _isApiTokenAuthActive )
                {
                    OnPropertyChanged( nameof(IsApiTokenAuthActive) );
                }
            }
        }

        public bool IsUsernamePasswordAuthActive
        {
            get => !_isApiTokenAuthActive;
            set
            {
                if ( value && _isApiTokenAuthActive )
                {
                    _isApiTokenAuthActive = false;
                    OnPropertyChanged( nameof(IsUsernamePasswordAuthActive) );
                    OnPropertyChanged( nameof(IsApiTokenAuthActive) );
                }
                else if ( !value && !_isApiTokenAuthActive )
                {
                    OnPropertyChanged( nameof(IsUsernamePasswordAuthActive) );
                }
            }
        }

        private bool _isState;

        /// <summary>
        /// True at construction and after OnWindowClosing; set to false once SignIn authenticates
        /// successfully.
        /// </summary>
        public bool IsState
        {
            get => _isState;
            set => SetProperty( ref _isState, value );
        }

        private int _selectedTabIndex;

        /// <summary>
        /// SignIn moves this to 1 after successful authentication. Nothing here moves it back.
        /// </summary>
        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set => SetProperty( ref _selectedTabIndex, value );
        }

        private bool _isShowProgressRing;

        public bool IsShowProgressRing
        {
            get => _isShowProgressRing;
            set => SetProperty( ref _isShowProgressRing, value );
        }

        private bool _isAuthenticating;

        /// <summary>
        /// Raises notifications for every computed flag that reads _isAuthenticating, because those
        /// flags have no setters of their own.
        /// </summary>
        public bool IsAuthenticating
        {
            get => _isAuthenticating;
            set
            {
                if ( SetProperty( ref _isAuthenticating, value ) )
                {
                    OnPropertyChanged( nameof(IsAuthFormEnabled) );
                    OnPropertyChanged( nameof(IsUiEnabled) );
                    OnPropertyChanged( nameof(IsDownloadEnabled) );
                }
            }
        }

        public bool IsAuthFormEnabled => !_isAuthenticating;

        private bool _isLoading;

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                if ( SetProperty( ref _isLoading, value ) )
                {
                    OnPropertyChanged( nameof(IsUiEnabled) );
                    OnPropertyChanged( nameof(IsDownloadEnabled) );
                }
            }
        }

        /// <summary>
        /// False while either a sign-in or a load/download is running. IsLoading is set by
        /// LoadProjects, by the immediate-load branch of SignIn, by LoadFilesForSelectedProject and
        /// by Download, but not by GetProject.
        /// </summary>
        public bool IsUiEnabled => !_isLoading && !_isAuthenticating;

        /// <summary>
        /// Looks only at the files shown for the selected project, whereas Download collects
        /// selected files from every project in CloudProjects.
        /// </summary>
        public bool IsDownloadButtonEnabled => SelectedProjectFiles != null && SelectedProjectFiles.Any( f => f.IsSelected );

        /// <summary>
        /// Requires at least one ticked file and no sign-in or load in progress.
        /// </summary>
        public bool IsDownloadEnabled => IsDownloadButtonEnabled && IsUiEnabled;

        private CloudProject _selectedProject;

        /// <summary>
        /// Assigning a different project starts LoadFilesForSelectedProject without awaiting it, so
        /// the setter returns before the files arrive. Assigning null empties the file list.
        /// </summary>
        public CloudProject SelectedProject
        {
            get => _selectedProject;
            set
            {
                if ( SetProperty( ref _selectedProject, value ) )
                {
                    LoadFilesForSelectedProject();
                }
            }
        }

        private ObservableCollection<CloudFile> _selectedProjectFiles = new ObservableCollection<CloudFile>();

        public ObservableCollection<CloudFile> SelectedProjectFiles
        {
            get => _selectedProjectFiles;
            // Moves the IsSelected listener from the old items to the new ones, so ticking a file
            // refreshes the select-all and download flags. Only items present at assignment get a
            // handler; this class always assigns a new collection and never adds to the current
            // one.
            set
            {
                if ( _selectedProjectFiles != null )
                {
                    foreach ( var file in _selectedProjectFiles )
                    {
                        file.PropertyChanged -= OnFilePropertyChanged;
                    }
                }

                _selectedProjectFiles = value;

                if ( _selectedProjectFiles != null )
                {
                    foreach ( var file in _selectedProjectFiles )
                    {
                        file.PropertyChanged += OnFilePropertyChanged;
                    }
                }

                OnPropertyChanged( nameof(SelectedProjectFiles) );
                OnPropertyChanged( nameof(FilteredSelectedProjectFiles) );
                OnPropertyChanged( nameof(HasFiles) );
                OnPropertyChanged( nameof(IsAllFilesSelected) );
                OnPropertyChanged( nameof(IsDownloadButtonEnabled) );
                OnPropertyChanged( nameof(IsDownloadEnabled) );
                // Clears the file filter for the new list. If the text was non-empty, this raises
                // FilteredSelectedProjectFiles and HasFiles once more.
                FileSearchText = null;
            }
        }

        /// <summary>
        /// Ignores every other property change on a file, so only ticking or unticking refreshes
        /// the selection flags.
        /// </summary>
        private void OnFilePropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            if ( e.PropertyName == nameof(CloudFile.IsSelected) )
            {
                OnFileSelectionChanged();
            }
        }

        /// <summary>
        /// Refreshes the three flags computed from file selection. OnFilePropertyChanged calls it
        /// once for each IsSelected change.
        /// </summary>
        public void OnFileSelectionChanged()
        {
            OnPropertyChanged( nameof(IsAllFilesSelected) );
            OnPropertyChanged( nameof(IsDownloadButtonEnabled) );
            OnPropertyChanged( nameof(IsDownloadEnabled) );
        }

        public bool IsAllFilesSelected
        {
            // An empty list reports false; All alone would return true for an empty sequence.
            get => SelectedProjectFiles != null && SelectedProjectFiles.Any() && SelectedProjectFiles.All( f => f.IsSelected );
            set
            {
                if ( SelectedProjectFiles == null )
                {
                    return;
                }

                // Any IsSelected change raised by these assignments also reaches
                // OnFilePropertyChanged. The calls after the loop refresh the flags once more
                // either way.
                foreach ( var file in SelectedProjectFiles )
                {
                    file.IsSelected = value;
                }

                OnPropertyChanged( nameof(IsAllFilesSelected) );
                OnPropertyChanged( nameof(IsDownloadButtonEnabled) );
                OnPropertyChanged( nameof(IsDownloadEnabled) );
            }
        }

        private bool _isServerVisible;

        public bool IsServerVisible
        {
            get => _isServerVisible;
            set => SetProperty( ref _isServerVisible, value );
        }

        private bool _isUserNameVisible;

        public bool IsUserNameVisible
        {
            get => _isUserNameVisible;
            set => SetProperty( ref _isUserNameVisible, value );
        }

        private bool _isAccountIDVisible;

        public bool IsAccountIDVisible
        {
            get => _isAccountIDVisible;
            set => SetProperty( ref _isAccountIDVisible, value );
        }

        private bool _isPasswordVisible;

        public bool IsPasswordVisible
        {
            get => _isPasswordVisible;
            set => SetProperty( ref _isPasswordVisible, value );
        }

        private bool _isAccountKeyVisible;

        public bool IsAccountKeyVisible
        {
            get => _isAccountKeyVisible;
            set => SetProperty( ref _isAccountKeyVisible, value );
        }

        private bool _isAPIKeyVisible;

        public bool IsAPIKeyVisible
        {
            get => _isAPIKeyVisible;
            set => SetProperty( ref _isAPIKeyVisible, value );
        }

        private bool _isOrganizationVisible;

        public bool IsOrganizationVisible
        {
            get => _isOrganizationVisible;
            set => SetProperty( ref _isOrganizationVisible, value );
        }

        private bool _isApiTokenVisible;

        public bool IsApiTokenVisible
        {
            get => _isApiTokenVisible;
            set => SetProperty( ref _isApiTokenVisible, value );
        }

        private string? _transifexProjectUrl;

        /// <summary>
        /// Read by ParseTransifexProjectUrl inside GetProject and cleared by OnWindowClosing.
        /// </summary>
        public string? TransifexProjectUrl
        {
            get => _transifexProjectUrl;
            set => SetProperty( ref _transifexProjectUrl, value );
        }

        private bool _isTransifexProjectUrlVisible;

        public bool IsTransifexProjectUrlVisible
        {
            get => _isTransifexProjectUrlVisible;
            set => SetProperty( ref _isTransifexProjectUrlVisible, value );
        }

        private bool _rememberCredentials;

        public bool RememberCredentials
        {
            get => _rememberCredentials;
            set => SetProperty( ref _rememberCredentials, value );
        }

        /// <summary>
        /// During Download this counts finished downloads out of ProgressMaximum. SignIn sets it to
        /// 0 of 100 and does not advance it.
        /// </summary>
        private int _progressValue;

        public int ProgressValue
        {
            get => _progressValue;
            set => SetProperty( ref _progressValue, value );
        }

        private int _progressMaximum;

        public int ProgressMaximum
        {
            get => _progressMaximum;
            set => SetProperty( ref _progressMaximum, value );
        }

        private string? _progressStatus;

        public string? ProgressStatus
        {
            get => _progressStatus;
            set => SetProperty( ref _progressStatus, value );
        }

        private bool _isProgressVisible;

        public bool IsProgressVisible
        {
            get => _isProgressVisible;
            set => SetProperty( ref _isProgressVisible, value );
        }

        private bool _isCancelVisible;

        public bool IsCancelVisible
        {
            get => _isCancelVisible;
            set => SetProperty( ref _isCancelVisible, value );
        }

        private string? _projectFilterText;

        /// <summary>
        /// LoadProjects passes this to the provider's GetProjectsAsync. The immediate-load branch
        /// of SignIn uses the overload without it.
        /// </summary>
        public string? ProjectFilterText
        {
            get => _projectFilterText;
            set => SetProperty( ref _projectFilterText, value );
        }

        #endregion

        #region Events
        /// <summary>
        /// Raised only after Download has processed every file. A cancelled, failed or declined
        /// download leaves it unraised.
        /// </summary>
        public event EventHandler? CloseRequested;
        #endregion

        #region Constructors
        /// <summary>
        /// CloudType is not set here, so _cloudProvider stays null until a caller assigns a type.
        /// </summary>
        [ImportingConstructor]
        public CloudWindowViewModel( ICloudProviderFactory cloudProviderFactory,
                                     IBlFileService blFileServices,
                                     IMessageService messageService,
                                     ICloudCredentialsService cloudCredentialsService,
                                     ILanguageService languageService )
        {
            _cloudProviderFactory    = cloudProviderFactory;
            _blFileService           = blFileServices;
            _messageService          = messageService;
            _cloudCredentialsService = cloudCredentialsService;
            _languageService         = languageService;
            CloudProjects            = new ObservableCollection<CloudProject>();
            IsState                  = true;
            InitializeCommands();
            _initialized = new Dictionary<CloudType, bool>();
        }

        #endregion
        #region Public methods

        /// <summary>
        /// Reads stored credentials for the current CloudType and fills the server list.
        /// GetCredentials must return an object, because its UserName is read directly.
        /// RememberCredentials is inferred from a non-empty stored UserName. An automatic SignIn
        /// happens only when that is true and this type already signed in successfully earlier in
        /// the view model's life, so the first sign-in for a type always waits for the user.
        /// </summary>
        public void LoadCredentials()
        {
            CloudAuthParameter = _cloudCredentialsService.GetCredentials( CloudType );
            AvailableServers   = GetAvailableServers( CloudType );
            RememberCredentials = !string.IsNullOrEmpty( CloudAuthParameter.UserName );

            if ( _initialized.ContainsKey( CloudType ) && RememberCredentials )
            {
                SignIn();
            }
        }

        /// <summary>
        /// Only MemsourceCloud and SmartcatCloud get a region list; these are the same types for
        /// which SetCloudAuthParameterVisibility shows the server field. Every other type gets an
        /// empty array.
        /// </summary>
        private CloudServer[] GetAvailableServers( CloudType cloudType )
        {
            switch ( cloudType )
            {
                case CloudType.MemsourceCloud:
                    return new[]
                           {
                               new CloudServer { Name = CloudIntegration.Europe, Value = "" },
                               new CloudServer { Name = CloudIntegration.US,     Value = "us" }
                           };
                case CloudType.SmartcatCloud:
                    return new[]
                           {
                               new CloudServer { Name = CloudIntegration.Europe, Value = "" },
                               new CloudServer { Name = CloudIntegration.US,     Value = "us" },
                               new CloudServer { Name = CloudIntegration.Asia,   Value = "ea" }
                           };
                default:
                    return Array.Empty<CloudServer>();
            }
        }
        #endregion

        #region Private methods
        private void InitializeCommands()
        {
            // No can-execute predicate is supplied, so the commands never refuse to run on their
            // own. Each handler returns early on its own conditions.
            SignInCommand         = new RelayCommand( SignIn );
            GetProjectCommand     = new RelayCommand( GetProject );
            LoadProjectsCommand   = new RelayCommand( LoadProjects );
            DownloadCommand       = new RelayCommand( Download );
            CancelCommand         = new RelayCommand( CancelOperation );
        }

        /// <summary>
        /// Cancels only the shared operation source. A file load for the selected project keeps
        /// running.
        /// </summary>
        private void CancelOperation()
        {
            _operationCts?.Cancel();
        }

        /// <summary>
        /// Reloads the project list from the provider using ProjectFilterText. The old list,
        /// selection and search text are cleared before the await, and results are added only after
        /// the whole fetch returns. A failure or cancellation therefore leaves the list empty.
        /// </summary>
        private async void LoadProjects()
        {
            // Cancel any previous operation
            _operationCts?.Cancel();
            // Replacing the source means later cancel calls reach only this operation's token. The
            // previous source was cancelled just above, so its operation ends through its
            // OperationCanceledException handler.
            _operationCts = new CancellationTokenSource();
            var ct = _operationCts.Token;

            IsShowProgressRing = true;
            IsLoading          = true;

            try
            {
                CloudProjects.Clear();
                // Setting null runs LoadFilesForSelectedProject, which empties
                // SelectedProjectFiles.
                SelectedProject    = null;
                ProjectSearchText  = null;
                var projects = await _cloudProvider.GetProjectsAsync( ProjectFilterText, ct );

                foreach ( var project in projects.ToList() )
                {
                    CloudProjects.Add( project );
                }

                HasEverLoadedProjects = true;
                OnPropertyChanged( nameof(FilteredCloudProjects) );
                OnPropertyChanged( nameof(HasProjects) );
            }
            catch ( OperationCanceledException )
            {
                // Operation was cancelled
                CloudProjects.Clear();
                OnPropertyChanged( nameof(FilteredCloudProjects) );
                OnPropertyChanged( nameof(HasProjects) );
            }
            catch ( Exception exception )
            {
                CrashFileLogger.Log( exception, nameof(CloudWindowViewModel) + "." + nameof(LoadProjects) );
                _messageService.ShowErrorMessage( exception.Message );
            }
            finally
            {
                IsLoading          = false;
                IsShowProgressRing = false;
            }
        }

        /// <summary>
        /// Authenticates with the current CloudAuthParameter, saves the credentials if asked, marks
        /// the type in _initialized and switches to tab 1. For types other than MemsourceCloud,
        /// CrowdinCloud and SmartcatCloud it also fetches all projects at once. For those three,
        /// projects come later through LoadProjectsCommand.
        /// </summary>
        private async void SignIn()
        {
            // Cancel any previous operation
            _operationCts?.Cancel();
            _operationCts = new CancellationTokenSource();
            var ct = _operationCts.Token;

            IsAuthenticating   = true;
            IsShowProgressRing = true;
            ProgressStatus     = CloudIntegration.Connecting;
            ProgressValue      = 0;
            ProgressMaximum    = 100;

            try
            {
                // Copies the radio selection into the parameters handed to the provider.
                CloudAuthParameter.PreferApiTokenAuth = IsApiTokenAuthActive;

                var authResult = await _cloudProvider.AuthentificationAsync( CloudAuthParameter, ct );
                // A false result is not an exception. The message is shown, and the early return
                // still passes through finally, which clears the busy flags.
                if ( !authResult )
                {
                    _messageService.ShowErrorMessage( "Authentication failed. Please verify your credentials and server region." );
                    return;
                }

                if ( RememberCredentials )
                {
                    // Credentials are saved only after authentication succeeds, so rejected
                    // credentials are never stored.
                    _cloudCredentialsService.SaveCredentials( CloudType, CloudAuthParameter );
                }

                // The ContainsKey check guards Add, which would throw on a repeated sign-in for
                // the same type.
                if ( !_initialized.ContainsKey( CloudType ) )
                {
                    _initialized.Add( CloudType, true );
                }

                IsState          = false;
                SelectedTabIndex = 1;

                if ( CloudType != CloudType.MemsourceCloud && CloudType != CloudType.CrowdinCloud && CloudType != CloudType.SmartcatCloud )
                {
                    IsProgressVisible = false;
                    IsLoading         = true;
                    // Uses the overload without ProjectFilterText and appends to CloudProjects
                    // without clearing it first.
                    var projects = await _cloudProvider.GetProjectsAsync( ct );

                    foreach ( var project in projects.ToList() )
                    {
                        CloudProjects.Add( project );
                    }

                    HasEverLoadedProjects = true;
                    OnPropertyChanged( nameof(FilteredCloudProjects) );
                    OnPropertyChanged( nameof(HasProjects) );
                }
            }
            catch ( OperationCanceledException )
            {
                // Operation was cancelled
                CloudProjects.Clear();
                OnPropertyChanged( nameof(FilteredCloudProjects) );
                OnPropertyChanged( nameof(HasProjects) );
            }
            catch ( Exception exception )
            {
                CrashFileLogger.Log( exception, nameof(CloudWindowViewModel) + "." + nameof(SignIn) );
                _messageService.ShowErrorMessage( exception.Message );
            }
            finally
            {
                // Resets every busy flag this method may have set, including IsLoading from the
                // immediate-load branch. This runs whether the method returned, failed or was
                // cancelled.
                IsAuthenticating   = false;
                IsLoading          = false;
                IsShowProgressRing = false;
                ProgressStatus     = string.Empty;
            }
        }

        /// <summary>
        /// Appends fetched files to the project. Files with no FolderPath go straight into
        /// project.CloudFiles in their original order. The rest are grouped into one CloudFolder
        /// per distinct path, with folders ordered by path and files within each folder by name.
        /// For example, a (no path), b and c ("X/Y") and d ("Z") give CloudFiles [a] and folders
        /// "X/Y" [b, c] and "Z" [d]. Existing files and folders are kept, not replaced.
        /// </summary>
        private void OrganizeSmartcatFilesIntoFolders( CloudProject project, List<CloudFile> files )
        {
            // Separate root-level files from folder files
            var rootFiles = files.Where( f => string.IsNullOrEmpty( f.FolderPath ) ).ToList();
            var folderFiles = files.Where( f => !string.IsNullOrEmpty( f.FolderPath ) ).ToList();

            // Add root-level files directly to the project
            foreach ( var file in rootFiles.ToList() )
            {
                project.CloudFiles.Add( file );
            }

            // Group files by folder path
            var folderGroups = folderFiles.GroupBy( f => f.FolderPath ).OrderBy( g => g.Key );

            foreach ( var folderGroup in folderGroups )
            {
                var folderName = folderGroup.Key; // Full path for folder identification
                var cloudFolder = new CloudFolder( folderName, folderName );

                // Add files to the folder (sort alphabetically)
                foreach ( var file in folderGroup.OrderBy( f => f.Name ) )
                {
                    cloudFolder.CloudFiles.Add( file );
                }

                // Add the folder to the project
                project.CloudFolders.Add( cloudFolder );
            }
        }

        /// <summary>
        /// Flattens a project into its root files followed by each folder's files, in folder order;
        /// null collections count as empty. The result is lazy, so callers use ToList to take a
        /// snapshot.
        /// </summary>
        private IEnumerable<CloudFile> GetAllFilesFromProject( CloudProject project )
        {
            var rootFiles = project.CloudFiles ?? Enumerable.Empty<CloudFile>();
            var folderFiles = ( project.CloudFolders ?? new System.Collections.ObjectModel.ObservableCollection<CloudFolder>() )
                .SelectMany( f => f.CloudFiles );

            return rootFiles.Concat( folderFiles );
        }

        /// <summary>
        /// Fills SelectedProjectFiles for the current project, either reusing files already
        /// attached to the project object or fetching them from the provider. It is async void and
        /// started from a setter, so nothing awaits it. The outer catch logs anything the inner
        /// handlers do not catch.
        /// </summary>
        private async void LoadFilesForSelectedProject()
        {
            try
            {
                // CANCEL previous file loading operation
                _loadFilesCts?.Cancel();
                // Each call cancels the previous load, so only the most recent selection's token
                // stays live.
                _loadFilesCts = new CancellationTokenSource();
                var ct = _loadFilesCts.Token;

                if ( _selectedProject == null )
                {
                    SelectedProjectFiles = new ObservableCollection<CloudFile>();
                    return;
                }

                // Check if files are already loaded (e.g., from GetProject)
                var existingFiles = GetAllFilesFromProject( _selectedProject ).ToList();
                // A project that already has files attached, from GetProject or an earlier
                // selection, is not fetched again; its IsSelected flags are reset so nothing stays
                // ticked. A project whose fetch returned no files has nothing attached, so it is
                // fetched again on each selection.
                if ( existingFiles.Any() )
                {
                    // Files already loaded, just set the collection
                    foreach ( var file in existingFiles )
                    {
                        file.IsSelected = false;
                    }
                    SelectedProjectFiles = new ObservableCollection<CloudFile>( existingFiles );
                    return;
                }

                // Files not loaded yet, load them via API
                var project = _selectedProject;
                IsShowProgressRing = true;
                IsLoading          = true;
                try
                {
                    var files = ( await _cloudProvider.GetFilesAsync( project, ct ) ).ToList();

                    // Only SmartcatCloud files are arranged into folders. Files from every other
                    // type are added flat to project.CloudFiles.
                    if ( CloudType == CloudType.SmartcatCloud )
                    {
                        OrganizeSmartcatFilesIntoFolders( project, files );
                    }
                    else
                    {
                        foreach ( var file in files )
                        {
                            project.CloudFiles.Add( file );
                        }
                    }

                    // Now get ALL files from the project object (files + folders) for the UI
                    var filesForUi = GetAllFilesFromProject( project ).ToList();

                    foreach ( var file in filesForUi )
                    {
                        file.IsSelected = false;
                    }

                    // Update the collection shown in the ListView
                    SelectedProjectFiles = new ObservableCollection<CloudFile>( filesForUi );
                }
                catch ( OperationCanceledException )
                {
                    // Operation was cancelled, ignore
                }
                catch ( Exception exception )
                {
                    CrashFileLogger.Log( exception, nameof(CloudWindowViewModel) + "." + nameof(LoadFilesForSelectedProject) );
                    // A load cancelled by a newer selection or by OnWindowClosing logs its error
                    // but does not show it.
                    if ( !ct.IsCancellationRequested )
                    {
                        _messageService.ShowErrorMessage( exception.Message );
                    }
                }
                finally
                {
                    // Ensure UI state is reset
                    if ( !ct.IsCancellationRequested )
                    {
                        IsShowProgressRing = false;
                        IsLoading          = false;
                    }
                }
            }
            catch ( Exception exception )
            {
                // Last-resort handler: an exception escaping an async void method would otherwise
                // be raised on the dispatcher.
                ServiceLocator.Current.GetInstance<ILogger>().Error( exception );
            }
        }

        /// <summary>
        /// Loads the single project named by TransifexProjectUrl together with all its files, and
        /// makes it the only entry in CloudProjects. Because the files are attached here, selecting
        /// the project later reuses them instead of fetching again. This command shows the cancel
        /// button but never sets IsLoading.
        /// </summary>
        private async void GetProject()
        {
            // Cancel any previous operation
            _operationCts?.Cancel();
            _operationCts = new CancellationTokenSource();
            var ct = _operationCts.Token;

            IsShowProgressRing = true;
            IsProgressVisible  = true;
            IsCancelVisible    = true;
            ProgressStatus     = CloudIntegration.LoadingProjects;

            try
            {
                CloudProjects.Clear();
                // Only the first capture group of the URL pattern is passed to the provider.
                var projectUrl = ParseTransifexProjectUrl( TransifexProjectUrl );
                var project    = await _cloudProvider.GetProjectAsync( projectUrl, ct );

                ProgressStatus = string.Format( CloudIntegration.LoadingProjectFiles, 1, 1, project.Name );
                var files = await _cloudProvider.GetFilesAsync( project, ct );

                // Files are added flat, without the folder grouping used for SmartcatCloud.
                foreach ( var file in files )
                {
                    project.CloudFiles.Add( file );
                }

                CloudProjects.Add( project );
                OnPropertyChanged( nameof(FilteredCloudProjects) );
                OnPropertyChanged( nameof(HasProjects) );
            }
            catch ( OperationCanceledException )
            {
                // Operation was cancelled
                CloudProjects.Clear();
                OnPropertyChanged( nameof(FilteredCloudProjects) );
                OnPropertyChanged( nameof(HasProjects) );
            }
            catch ( Exception exception )
            {
                CrashFileLogger.Log( exception, nameof(CloudWindowViewModel) + "." + nameof(GetProject) );
                _messageService.ShowErrorMessage( exception.Message );
            }
            finally
            {
                IsShowProgressRing = false;
                IsProgressVisible  = false;
                IsCancelVisible    = false;
                ProgressStatus     = string.Empty;
            }
        }

        /// <summary>
        /// Downloads every selected file from every loaded project and confirms any overwrite. It
        /// then unloads matching files already open in the file service, adds each downloaded file
        /// with its language pair, and finally raises CloseRequested.
        /// </summary>
        private async void Download()
        {
            // Cancel any previous operation
            _operationCts?.Cancel();
            _operationCts = new CancellationTokenSource();
            var ct = _operationCts.Token;

            IsShowProgressRing = true;
            IsProgressVisible  = true;
            IsCancelVisible    = true;
            IsLoading = true;

            try
            {
                // Gathers selections from all projects in CloudProjects, not just the files shown
                // for SelectedProject.
                var selectedFiles = CloudProjects.SelectMany( p => GetAllFilesFromProject( p ) )
                                                 .Where( f => f.IsSelected )
                                                 .ToList();

                // Returning here still passes through finally, which clears the busy flags.
                if ( !selectedFiles.Any() )
                {
                    return;
                }

                // Remove duplicate target paths (in case same file appears in multiple projects)
                selectedFiles = selectedFiles
                    .GroupBy( f => _cloudProvider.GetExpectedFilePath( f ), StringComparer.OrdinalIgnoreCase )
                    .Select( g => g.First() )
                    .ToList();

                // Files that already exist on disk will be overwritten
                var filesToDownload = selectedFiles.Where( f => File.Exists( _cloudProvider.GetExpectedFilePath( f ) ) ).ToList();

                // Check for existing files and handle conflicts
                if ( filesToDownload.Any() )
                {
                    // At this point selectedFiles holds one file per expected local path, compared
                    // ignoring case, keeping the first occurrence. For example, entries resolving
                    // to Work\a.xlf and work\A.XLF download only once. filesToDownload holds only
                    // the files whose path already exists on disk. Those paths are matched against
                    // the full names of files currently loaded in the file service.
                    var expectedPaths = new HashSet<string>(
                        filesToDownload.Select( f => _cloudProvider.GetExpectedFilePath( f ) ),
                        StringComparer.OrdinalIgnoreCase
                    );

                    var existingDownloadedFiles = _blFileService.GetLoadedFiles()
                        .Where( bf => expectedPaths.Contains( bf.FullName ) )
                        .ToList();

                    // Open files with unsaved edits trigger the unsaved-changes warning. Otherwise
                    // the confirmation counts every file about to be overwritten on disk, whether
                    // it is open or not.
                    var filesWithUnsavedChanges = existingDownloadedFiles.Where( f => f.IsModified ).ToList();

                    if ( filesWithUnsavedChanges.Any() )
                    {
                        var result = _messageService.ShowReloadFilesWithUnsavedChangesWarning( filesWithUnsavedChanges.Count );
                        // Any answer other than Yes ends the download before anything is removed
                        // or fetched.
                        if ( result != MessageBoxResult.Yes )
                        {
                            return;
                        }
                    }
                    else
                    {
                        // Show overwrite confirmation with count of files being reloaded
                        var result = _messageService.ShowOverwriteFilesConfirmation( filesToDownload.Count );
                        if ( result != MessageBoxResult.Yes )
                        {
                            return;
                        }
                    }

                    // Remove existing downloaded files
                    if ( existingDownloadedFiles.Any() )
                    {
                        // Unloads the open copies that match the target paths before AddFileAsync
                        // below adds the new versions.
                        _blFileService.RemoveFiles( existingDownloadedFiles );
                        
                        // The pause honours the token, so cancelling during it ends the download
                        // through the OperationCanceledException handler.
                        await Task.Delay( 100, ct );
                    }
                }

                // One progress step per unique file, counted as each download finishes.
                ProgressMaximum = selectedFiles.Count;
                ProgressValue   = 0;

                // Download files with throttled concurrency (max 3 concurrent downloads to avoid rate limiting)
                using var downloadSemaphore = new SemaphoreSlim( 3 );
                // Shared by the concurrent downloads. Interlocked.Increment gives each finished
                // file its own number, so with five files the status runs from 1 of 5 to 5 of 5 in
                // completion order. The semaphore above limits this to three DownloadFileAsync
                // calls at once.
                var downloadedCount     = 0;

                // ToList starts every task immediately. Each task waits on the semaphore before
                // downloading and releases it in finally, even when the download throws.
                var downloadTasks = selectedFiles.Select( async file =>
                {
                    // A cancellation while waiting throws before the try, so no Release runs for a
                    // slot that was never taken.
                    await downloadSemaphore.WaitAsync( ct );
                    try
                    {
                        var path   = await _cloudProvider.DownloadFileAsync( file, ct );
                        var currentCount = Interlocked.Increment(ref downloadedCount);
                        ProgressValue = currentCount;
                        ProgressStatus = string.Format( CloudIntegration.DownloadingFile, currentCount, selectedFiles.Count, file.Name );
                        return new DownloadResult
                        {
                            File = file,
                            Path = path
                        };
                    }
                    finally
                    {
                        downloadSemaphore.Release();
                    }
                } ).ToList();

                // Wait for all downloads to complete
                var results = await Task.WhenAll( downloadTasks );

                // Task.WhenAll returns results in the order of selectedFiles. If any download
                // failed or was cancelled it throws instead, so nothing below runs and no file is
                // added, including files that had already finished downloading.
                ProgressStatus = CloudIntegration.ProcessingFiles;

                // Process results (add languages and remove temporary folders must be sequential)
                foreach ( var result in results )
                {
                    // Checked before each addition, so cancelling stops further additions but
                    // keeps the files already added.
                    ct.ThrowIfCancellationRequested();
                    
                    // A blank path from the provider skips that file without raising an error.
                    if ( string.IsNullOrWhiteSpace( result.Path ) )
                    {
                        continue;
                    }

                    // Awaited one file at a time, so files are added in the original selection
                    // order.
                    var fileContainer = await _blFileService.AddFileAsync( result.Path, new FileParameters( CloudType, result.File ) );
                    // An empty language code, or one the language service cannot resolve, becomes
                    // Language.Unresolved instead of failing the file.
                    var sourceLanguage = string.IsNullOrEmpty(result.File.SourceLang) 
                        ? Language.Unresolved 
                        : _languageService.Get( result.File.SourceLang, true ) ?? Language.Unresolved;
                    
                    var targetLanguage = string.IsNullOrEmpty(result.File.TargetLang) 
                        ? Language.Unresolved 
                        : _languageService.Get( result.File.TargetLang, true ) ?? Language.Unresolved;

                    var languages = new LanguagePair(sourceLanguage, targetLanguage);

                    // Applies the same language pair to every entry in the added container.
                    fileContainer.Entires.ForEach( f => f.UpdateLanguages( languages ) );
                }

                // Wait for UI to finish loading file entries before closing the window
                // Use Dispatcher to ensure we wait for all UI updates to complete
                await Application.Current.Dispatcher.InvokeAsync( () => { }, DispatcherPriority.Background );

                // Close the window
                CloseRequested?.Invoke( this, EventArgs.Empty );
            }
            catch ( OperationCanceledException )
            {
                // Operation was cancelled, ignore
            }
            catch ( Exception exception )
            {
                CrashFileLogger.Log( exception, nameof(CloudWindowViewModel) + "." + nameof(Download) );
                _messageService.ShowErrorMessage( exception.Message );
            }
            finally
            {
                // Runs on every exit, including the early returns for an empty selection or a
                // declined confirmation.
                IsLoading = false;
                IsShowProgressRing = false;
                IsProgressVisible  = false;
                IsCancelVisible    = false;
                ProgressStatus     = string.Empty;
            }
        }

        /// <summary>
        /// Cancels and disposes both cancellation sources. It then clears the entered credentials,
        /// projects, files and project URL, and sets IsState back to true. CloudType,
        /// RememberCredentials, HasEverLoadedProjects and _initialized are kept, so a later
        /// LoadCredentials for the same type can sign in automatically. Operations still awaiting
        /// see their tokens cancelled and run their own catch and finally blocks afterwards.
        /// </summary>
        public void OnWindowClosing( object sender, CancelEventArgs e )
        {
            // Cancel any ongoing operations when window closes
            _operationCts?.Cancel();
            _operationCts?.Dispose();
            _operationCts = null;
            
            _loadFilesCts?.Cancel();
            _loadFilesCts?.Dispose();
            _loadFilesCts = null;
            
            IsAuthenticating    = false;
            // A fresh parameter object drops the credentials held by this view model. Credentials
            // stored through the credentials service are not touched.
            CloudAuthParameter  = new CloudAuthParameter();
            CloudProjects.Clear();
            SelectedProjectFiles = new ObservableCollection<CloudFile>();
            TransifexProjectUrl = null;
            IsState             = true;
        }

        /// <summary>
        /// Hides every credential field first, then shows only those the chosen type uses.
        /// Switching from MemsourceCloud to CrowdinCloud therefore leaves no username or password
        /// field visible.
        /// </summary>
        private void SetCloudAuthParameterVisibility( CloudType cloudType )
        {
            IsUserNameVisible              = false;
            IsAccountIDVisible             = false;
            IsPasswordVisible              = false;
            IsAccountKeyVisible            = false;
            IsAPIKeyVisible                = false;
            IsApiTokenVisible              = false;
            IsTransifexProjectUrlVisible   = false;
            IsServerVisible                = false;
            IsOrganizationVisible          = false;
            switch ( cloudType )
            {
                case CloudType.MemsourceCloud:
                    IsUserNameVisible    = true;
                    IsPasswordVisible    = true;
                    IsApiTokenVisible    = true;
                    IsServerVisible      = true;
                    break;
                case CloudType.TransifexCloud:
                    IsUserNameVisible              = true;
                    IsPasswordVisible              = true;
                    IsTransifexProjectUrlVisible = true;
                    break;
                case CloudType.CrowdinCloud:
                    IsAccountKeyVisible   = true;
                    IsOrganizationVisible = true;
                    break;
                case CloudType.SmartcatCloud:
                    IsAccountIDVisible = true;
                    IsAPIKeyVisible    = true;
                    IsServerVisible    = true;
                    break;
                default:
                    // Reached for any type without its own case. The CloudType setter calls this
                    // method after it has already stored the type and created the provider.
                    throw new ArgumentOutOfRangeException( nameof(cloudType), cloudType, null );
            }
        }

        /// <summary>
        /// Returns the first capture group of the project URL pattern.
        /// SetCloudAuthParameterVisibility shows the URL field only for TransifexCloud.
        /// </summary>
        private string ParseTransifexProjectUrl( string? transifexProjectUrl )
        {
            var match = RegexUtils.Urls.TransifexProjectUrl.Match( transifexProjectUrl );

            return match.Groups[ 1 ].Value;
        }
        #endregion

        /// <summary>
        /// One region choice for the server selector: Name holds the localized label and Value
        /// holds the raw string for that region.
        /// </summary>
        public class CloudServer
        {
            public string Value { get; set; }

            public string Name { get; set; }
        }

        /// <summary>
        /// Pairs a CloudFile with the local path DownloadFileAsync returned. After all downloads
        /// finish, the sequential processing step uses it to add each file and set its languages.
        /// </summary>
        private class DownloadResult
        {
            public CloudFile File { get; set; }

            public string Path { get; set; }
        }
    }
}
