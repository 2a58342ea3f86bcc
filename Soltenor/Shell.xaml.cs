using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using Soltenor.Presentation.ConfigurationSettings.ViewModels;
using Soltenor.Presentation.Files.Views;
using Soltenor.Presentation.Profiles;
using Soltenor.Presentation.Projects;
using Soltenor.Presentation.Report;
using Soltenor.Presentation.Report.ViewModels;
using Soltenor.Presentation.UI.Services.Interfaces;
using Soltenor.Presentation.UI.Tabs;
using Soltenor.Utilities.Logs;

namespace Soltenor
{
    /// <summary>
    /// The main window: project, profile, check and search commands, notifications and the project tabs.
    /// </summary>
    [Export]
    public partial class Shell
    {
        private readonly FilesView _files;
        private readonly IWindowViewService _windows;
        private readonly IMessageService _messages;
        private readonly ILogger _logger;
        private bool _closeApproved;

        [ImportingConstructor]
        public Shell(ProjectViewModel project, ProfileViewModel profiles, CheckReportViewModel checkReport,
                     HeaderSearchViewModel headerSearch, ConfigSettingsViewModel settings, INotificationService notifications,
                     FilesView files, IProjectTabsProvider projectTabs, IWindowViewService windows, IMessageService messages, ILogger logger)
        {
            Project = project;
            Profiles = profiles;
            CheckReport = checkReport;
            HeaderSearch = headerSearch;
            Settings = settings;
            Notifications = notifications;
            _files = files;
            _windows = windows;
            _messages = messages;
            _logger = logger;
            InitializeComponent();
            DataContext = this;
            StaticTabsHost.Populate(ProjectTabs, projectTabs.GetViews());
        }

        public ProjectViewModel Project { get; }
        public ProfileViewModel Profiles { get; }
        public CheckReportViewModel CheckReport { get; }
        public HeaderSearchViewModel HeaderSearch { get; }
        public ConfigSettingsViewModel Settings { get; }
        public INotificationService Notifications { get; }

        /// <summary>Acts on the command line: loads the profile, then the files, then starts the check.</summary>
        public async void Open(StartArguments arguments)
        {
            if (arguments.Profile != null)
                Profiles.LoadCommand.Execute(new Profile(arguments.Profile));
            if (arguments.Files.Count > 0)
            {
                try
                {
                    await _files.ViewModel.AddFiles(arguments.Files);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                    _messages.ShowErrorMessage(ex.Message);
                    return;
                }
            }
            if (arguments.StartCheck && CheckReport.CheckCommand.CanExecute(null))
                CheckReport.CheckCommand.Execute(null);
        }

        /// <summary>The window closes once the project is closed; CloseProject returns false when the user cancels.</summary>
        private async void OnClosing(object sender, CancelEventArgs e)
        {
            if (_closeApproved)
                return;
            e.Cancel = true;
            if (await Project.CloseProject(true))
            {
                _closeApproved = true;
                Close();
            }
        }

        private void OnOptions(object sender, System.Windows.RoutedEventArgs e) => _windows.GetBackupOptionsView().ShowDialog();

        private void OnAbout(object sender, System.Windows.RoutedEventArgs e) => _windows.GetAboutView().ShowDialog();
    }
}
