/*
 * Runs the checks behind the check command and shows their outcome. A run first secures a licence
 * slot for the loaded files off the UI thread, then brackets the work with StartCheckingMessage
 * and EndCheckingMessage on the event bus, sends usage statistics in the background, warns about
 * language folders without loaded files, and asks the report service to run the active checks. A
 * callback passed to the checks shows a progress text and builds the report window on the
 * dispatcher, so that the prepared window can be opened modally when errors are found; otherwise
 * an information message is shown. Licence details are cached between runs and dropped when a
 * licence change is published.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Mvvm;
using Soltenor.Core.Prism.Commands;
using Soltenor.Core.Statistics;
using Soltenor.Presentation.Projects.Services.Interfaces;
using Soltenor.Presentation.UI.Services.Interfaces;
using Soltenor.Utilities.Logs;
using Soltenor.Licenses.Services;
using Soltenor.Licenses;
using Soltenor.Core.AppSettings.Interfaces;
using Pri.LongPath;
using Soltenor.Utilities.Languages;
using System.Text;
using System.ComponentModel.Composition;
using Soltenor.Presentation.Resources;
using Soltenor.Presentation.Problems.Services.Interfaces;
using Soltenor.Resources.Presentation;
using Soltenor.Core.Licensing;
using Soltenor.Core.Messaging;
using Soltenor.Core.Messages.Report;
using Soltenor.Core.Messages.Licensing;
using Soltenor.Core.Tasks.TaskProgress.Messages;

namespace Soltenor.Presentation.Report
{
    [Export]
    public class CheckReportViewModel : BaseReportViewModel
    {
        private readonly ICheckReportService _reportService;

        private readonly IEventBus _eventBus;

        private readonly IProblemsService _problemsService;

        private readonly IStatisticService _statisticService;

        private readonly IAppSettingsService _settingsService;

        private readonly ILicenseInfoService _licenseInfoService;

        private readonly IBlFileService _fileService;

        private readonly IProjectService _project;

        private readonly ILanguageService _languages;

        private readonly ILicenseSessionService _licenseSession;

        /// <summary>
        /// Cached licence info; null means the next CheckLanguages call fetches it again from the
        /// licence info service.
        /// </summary>
        private ILicenseInfo _licenseInfo;

        public RelayCommand CheckCommand { get; private set; }

        /// <summary>
        /// The command is enabled only while no file load is in progress and at least one file is
        /// loaded; it reads the base class's file service, not _fileService.
        /// </summary>
        public bool CanCheckReport => !_blFileService.IsLoadingFiles && _blFileService.GetLoadedFiles().Any();

        [ImportingConstructor]
        public CheckReportViewModel(IBlFileService blFileService,
            IWindowViewService windowViewService,
            IMessageService messageService,
            ICheckReportService reportService,
            IEventBus eventBus,
            IProblemsService problemsService,
            ILogger logger,
            IStatisticService statisticService,
            IAppSettingsService settingsService,
            ILicenseInfoService licenseInfoService,
            IBlFileService fileService,
            IProjectService project,
            ILanguageService languages,
            ILicenseSessionService licenseSession)
            : base(blFileService, windowViewService, messageService, logger)
        {
            _reportService = reportService;
            _eventBus = eventBus;
            _problemsService = problemsService;
            _statisticService = statisticService;
            _settingsService = settingsService;
            _licenseInfoService = licenseInfoService;
            _fileService = fileService;
            _project = project;
            _languages = languages;
            _licenseSession = licenseSession;

            // Clearing the cache makes the next run read the restrictions of the new licence.
            _eventBus.Subscribe<LicenseChangedMessage>(this, x => { _licenseInfo = null; });

            InitializeCommands();
        }

        private void InitializeCommands()
        {
            CheckCommand = new RelayCommand(RunCheckReport, () => CanCheckReport);
        }

        /// <summary>
        /// Being async void, nothing awaits it; any exception inside the try is logged here and
        /// turned into a generic message.
        /// </summary>
        public async void RunCheckReport()
        {
            // These flags make a started run publish EndCheckingMessage on every exit path,
            // including the early return when no check is active and the catch path.
            var checkingStarted = false;
            var checkingEnded = false;
            try
            {
                var files = _fileService.GetLoadedFiles().Select(x => x.FullName).ToList();
                // Checking may only start once a licence seat has been secured.
                var slotMessage = default(string);
                // TryEnsureSlot runs on a worker thread; its out message reaches slotMessage
                // through the lambda and is shown as an error before any checking message is
                // published.
                if (!await Task.Run(() => _licenseSession.TryEnsureSlot(files, out slotMessage)))
                {
                    _messageService.ShowErrorMessage(slotMessage);
                    return;
                }

                _eventBus.Publish(new StartCheckingMessage());
                checkingStarted = true;
                // Not awaited, so the statistics upload does not delay the checks.
                SendStatistic();
                CheckLanguages();
                // The language warning is already shown by this point, and this return still
                // reaches the finally block that ends checking.
                if (!_reportService.AreChecksActive)
                {
                    _messageService.ShowInformationMessage(UserMessages.PleaseSelectAtLeastOneCheck);
                    return;
                }

                // The report window is built while the checks are being prepared,
                // so it is ready to be shown once they finish.
                Window reportWindow = null;
                // A false result from RunChecks skips ShowProblems and every message, leaving only
                // the finally block to end checking.
                if (await _reportService.RunChecks(async () =>
                {
                    _eventBus.Publish(new ProgressMessage { Total = 0, Current = 0, ProgressText = UserMessages.PreparingReportProgressTitle });
                    // InvokeAsync creates the window on the UI thread, which WPF requires for
                    // window objects, whatever thread the callback runs on.
                    reportWindow = await Application.Current.Dispatcher.InvokeAsync(() => _windowViewService.GetReportView(ReportContent.Report));
                }))
                {
                    _problemsService.ShowProblems(_settingsService.Settings);
                    if (_reportService.AreErrorsFounded)
                    {
                        // Published before the report opens because ShowDialog blocks until the
                        // user closes it; otherwise the checking state would last as long as the
                        // report stays open.
                        _eventBus.Publish(new EndCheckingMessage());
                        checkingEnded = true;
                        // If the callback did not produce a window, one is built by title instead;
                        // both overloads handle their own display failures.
                        if (reportWindow != null)
                            ShowReportView(reportWindow);
                        else
                            ShowReportView(ReportContent.Report);
                    }
                    else
                        _messageService.ShowInformationMessage(UserMessages.NoErrorsFoundByChecks);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                _messageService.ShowInformationMessage(UserMessages.UnknownProblemWithReport);
            }
            finally
            {
                if (checkingStarted && !checkingEnded)
                    _eventBus.Publish(new EndCheckingMessage());
            }
        }

        private void SendStatistic()
        {
            Task.Run(() => { _statisticService.SendStartUsageStats(_settingsService.Settings); });
        }

        private void CheckLanguages()
        {
            // Fetched once and reused until a LicenseChangedMessage clears it; the rest of the
            // method runs only when the licence asks for completeness checks.
            _licenseInfo = _licenseInfo ?? _licenseInfoService.GetInfo();
            if (!_licenseInfo.Restrictions.CheckLanguagesCompleteness)
                return;

            var projectPath = "";

            // The folder of an existing loaded project is preferred; otherwise the path comes from
            // the first loaded file.
            if (_project.IsProjectLoaded && _project.CurrentProject.PhysicallyExists)
                projectPath = Path.GetDirectoryName(_project.CurrentProject.Path);
            else
            {
                var firstFile = _fileService.GetLoadedFiles().FirstOrDefault()?.FullName;
                if (firstFile != null)
                {
                    var fileFolder = Path.GetDirectoryName(firstFile);
                    var info = Directory.GetParent(fileFolder);
                    // For a first file C:\proj\de\a.xlf the folder is C:\proj\de and the path
                    // becomes C:\proj; a folder without a parent, such as a drive root, is used
                    // itself.
                    projectPath = info != null ? info.FullName : fileFolder;
                }
            }

            // With no project and no loaded file the path stays empty and no warning is given.
            if (string.IsNullOrEmpty(projectPath)) return;

            var files = _fileService.GetLoadedFiles().Select(x => Path.GetDirectoryName(x.FullName)).ToList();
            // If C:\proj has subfolders de and fr and the loaded files sit only in C:\proj\de,
            // Except leaves C:\proj\fr by exact string comparison, its name fr is resolved, and it
            // is kept unless it resolves to Language.Unresolved or has IsSameWithParent set.
            var missingLanguages = Directory.GetDirectories(projectPath, "*", System.IO.SearchOption.TopDirectoryOnly)
                .Except(files)
                .Select(x => new DirectoryInfo(x).Name)
                .Distinct()
                .Select(x => _languages.Get(x, false))
                .Where(x => x.Code != Language.Unresolved.Code)
                .Where(x => x.IsSameWithParent == false)
                .ToList();

            if (!missingLanguages.Any())
                return;

            var sb = new StringBuilder();
            // The message is the header line followed by one localized language name per line.
            sb.AppendFormat("{0}{1}", UserMessages.MissingLanguagesMessage, Environment.NewLine);
            foreach (var language in missingLanguages)
                sb.AppendFormat("{0}{1}", language.LocalizedName, Environment.NewLine);

            _messageService.ShowInformationMessage(sb.ToString());
        }
    }
}
