/*
 * Builds and saves reports for the checker report types, getting each builder from a factory.
 * CanCreateReport decides availability from application settings for the built-in types, enables
 * Full when any of them is on, always enables WordForms, and asks the builder for anything else.
 * CreateReport and CreateReportByLanguages take the path from a dialog or from the arguments and
 * copy IncludeIgnoredErrors into the arguments. They then build through the factory's builder and
 * save each report through SaveReport, disposing it afterwards. SaveReport writes synchronously in
 * command-line mode, or on a worker task behind a progress window otherwise.
 * ReportSaveErrorResolver turns save exceptions into user messages for both report managers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Exceptions;
using Soltenor.Core.Tasks;
using Soltenor.Core.Tasks.TaskProgress;
using Soltenor.Core.Tasks.TaskProgress.Service.Interfaces;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;
using Soltenor.Presentation.CustomControls;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Projects.Services.Interfaces;
using Soltenor.Presentation.Report;
using Soltenor.Presentation.Reports.Builders.Factories.Interfaces;
using Soltenor.Presentation.Reports.Builders.Managers.Interfaces;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Interfaces;
using Soltenor.Presentation.Resources;
using Soltenor.Presentation.UI.Services.Interfaces;
using Soltenor.Resources.Presentation;
using Soltenor.Utilities.App;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.Logs;
using Soltenor.Utilities.System;

namespace Soltenor.Presentation.Reports.Builders.Managers.Implementations
{
    // This report manager produces reports that include all Soltenor items (Errors, warnings, TERMS).
    [Export(typeof(IReportManager))]
    internal class ReportManager : IReportManager
    {
        private readonly IProjectService _projectService;
        private readonly IDialogService _dialogService;
        private readonly IMessageService _messageService;
        private readonly IReportBuilderFactory _reportBuilderFactory;
		private readonly IProgressService _progressService;
        private readonly ISystemUtils _systemUtils;
        private readonly ILanguageService _languageService;
        private readonly ILogger _logger;
        private readonly IAppSettingsService _appSettings;
        private readonly IOptionsSettings _optionsSettings;
        /// <summary>
        /// Copied into arguments.IncludeIgnoredItems on every create call, overwriting whatever the
        /// caller put there, so it must be set before CreateReport or CreateReportByLanguages.
        /// </summary>
        public bool IncludeIgnoredErrors { get; set; }

        [ImportingConstructor]
        public ReportManager(
            IProjectService projectService,
            IDialogService dialogService,
            IMessageService messageService,
            IReportBuilderFactory reportBuilderFactory,
            IProgressService taskService,
            ISystemUtils systemUtils,
            ILanguageService languageService,
            ILogger logger,
            IAppSettingsService appSettings,
            IOptionsSettings optionsSettings)
        {
            _projectService = projectService;
            _dialogService = dialogService;
            _messageService = messageService;
            _reportBuilderFactory = reportBuilderFactory;
			_progressService = taskService;
            _systemUtils = systemUtils;
            _languageService = languageService;
            _logger = logger;
            _appSettings = appSettings;
            _optionsSettings = optionsSettings;
        }

        public bool CanCreateReport(ReportType type)
        {
            switch (type)
            {
                case ReportType.Common:
                    return _appSettings.Settings.Formal.IsActivated;

                case ReportType.Terminology:
                    return _appSettings.Settings.Terminology.IsActivated;

                case ReportType.Consistency:
                    return _appSettings.Settings.Inconsistency.IsActivated;

                case ReportType.Custom:
                    return _appSettings.Settings.Custom.IsActivated;

                case ReportType.Grammar:
                    return _appSettings.Settings.Spelling.GrammarCheck.Value;

                case ReportType.Spelling:
                    return _appSettings.Settings.Spelling.SpellCheck.Value;
                // True regardless of any setting.
                case ReportType.WordForms:
                    // Always can create a global word form count report.
                    return true;
                case ReportType.Full:
                    // True when at least one of the six checks behind the individual report types
                    // is enabled.
                    return _appSettings.Settings.Formal.IsActivated ||
                           _appSettings.Settings.Terminology.IsActivated ||
                           _appSettings.Settings.Inconsistency.IsActivated ||
                           _appSettings.Settings.Custom.IsActivated ||
                           _appSettings.Settings.Spelling.GrammarCheck.Value ||
                           _appSettings.Settings.Spelling.SpellCheck.Value;

                default:
                    // Any other type defers to its builder from the factory.
                    return GetBuilder(type).CanCreate();
            }
        }

        public void CreateReport(ReportArguments arguments)
        {
            try
            {
                var path = arguments.ReportPath;
                bool isOk = true;

                if (!CommandLineUtility.IsCommandLineMode)
                {
                    var dialog = _dialogService.GetSaveReportFileDialog(GetDefaultReportName(arguments));
                    var activeWindow = Application.Current.Windows.OfType<ReportWindow>().SingleOrDefault(x => x.IsActive);
                    // Without an active ReportWindow the dialog is shown with no owner.
                    isOk = activeWindow != null ? dialog.ShowDialog(activeWindow) : dialog.ShowDialog();
                    if (!isOk)
                    {
                        return;
                    }

                    // Check for report output directory
                    if (!_systemUtils.Directory.Exists(_systemUtils.Path.GetDirectory(dialog.FileName)))
                    {
                        _messageService.ShowExclamationMessage(Resources.Main.IncorrectReportPath);
                        return;
                    }

                    if (isOk)
                    {
                        path = dialog.FileName;
                    }
                }

                if (!isOk)
                {
                    return;
                }

                // Set just before building so the builder sees the manager's current setting.
                arguments.IncludeIgnoredItems = IncludeIgnoredErrors;
                var report = BuildReport(arguments);
                // The report is disposed after SaveReport even when saving fails, since SaveReport
                // handles its own errors in the UI and throws ReportException in command-line
                // mode.
                try
                {
                    SaveReport(report, path);
                }
                finally
                {
                    report.Dispose();
                }
            }
            catch (Exception ex)
            {
                if (!CommandLineUtility.IsCommandLineMode)
                {
                    _messageService.ShowReportErrorMessage(ex.Message);
                    // Only the UI path logs the error; command-line mode rethrows it to the
                    // caller.
                    _logger.Error(ex);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// The user picks one file name, and each language's report is saved next to it with the
        /// language key as a prefix.
        /// </summary>
        public void CreateReportByLanguages(ReportArguments arguments)
        {
            try
            {
                var path = arguments.ReportPath;
                bool isOk = true;

                if (!CommandLineUtility.IsCommandLineMode)
                {
                    var dialog = _dialogService.GetSaveReportFileDialog(GetDefaultReportName(arguments));
                    var activeWindow = Application.Current.Windows.OfType<ReportWindow>().SingleOrDefault(x => x.IsActive);
                    isOk = dialog.ShowDialog(activeWindow);
                    if (isOk)
                    {
                        path = dialog.FileName;
                    }
                }

                if (!isOk)
                {
                    return;
                }

                arguments.IncludeIgnoredItems = IncludeIgnoredErrors;

                // For example, path D:\r\P_Report.xls gives folder D:\r and file name
                // P_Report.xls, so key "fr" is saved as D:\r\fr_P_Report.xls.
                var targetFolder = _systemUtils.Path.GetDirectory(path);
                
                var fileName = _systemUtils.Path.GetFileName(path);

                var reports = BuildByLanguages(arguments);
                foreach (var report in reports)
                {
                    var filePath = _systemUtils.Path.Combine(targetFolder, $"{report.Key}_{fileName}");
                    try
                    {
                        // False keeps every per-language file closed after saving. In the UI a
                        // failed save shows a message and the loop moves on to the next language.
                        SaveReport(report.Value, filePath, false);
                    }
                    finally
                    {
                        // Each report is disposed right after its own save, before the next one is
                        // written.
                        report.Value.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                if (!CommandLineUtility.IsCommandLineMode)
                {
                    _messageService.ShowReportErrorMessage(ex.Message);
                }
                else
                {
                    throw;
                }
            }
        }

        private IReportBuilder GetBuilder(ReportType type)
        {
            return _reportBuilderFactory.GetBuilder(type);
        }

        private IReport BuildReport(ReportArguments arguments)
        {
            return GetBuilder(arguments.ReportType).Create(arguments);
        }

        private Dictionary<string, IReport> BuildByLanguages(ReportArguments arguments)
        {
            return GetBuilder(arguments.ReportType).CreateByLanguages(arguments);
        }

        /// <summary>
        /// Gives "Project_UniqueName" with no language prefix; the by-language path adds prefixes
        /// to the chosen file name instead.
        /// </summary>
        private string GetDefaultReportName(ReportArguments arguments)
        {
            var reportName = GetUniqueName(arguments.ReportType);
            var name = $"{_projectService.CurrentProject.Name}_{reportName}";
            return name;
        }

        /// <summary>
        /// The built-in types use fixed names, so the factory is only consulted for the remaining
        /// types.
        /// </summary>
        private string GetUniqueName(ReportType type)
        {
            switch (type)
            {
                case ReportType.Common:
                    return "Common";
                case ReportType.Terminology:
                    return "Terminology";
                case ReportType.Consistency:
                    return "Inconsistency";
                case ReportType.Custom:
                    return "Custom";
                case ReportType.Grammar:
                    return "Grammar";
                case ReportType.Spelling:
                    return "Spelling";
                case ReportType.Full:
                    return "Report";
                default:
                    return GetBuilder(type).UniqueName;
            }
        }

        private void SaveReport(IReport report, string filePath, bool openAfterSaving = true)
        {
            try
            {
                if (CommandLineUtility.IsCommandLineMode)
                {
                    report.Save(filePath, false);
                }
                else
                {
                    // The report opens only when the caller allows it and the
                    // OpenReportAfterExport option is on; command-line mode never opens it.
                    var shouldOpen = openAfterSaving && _optionsSettings.OpenReportAfterExport;
                    var task = Task.Run(() => report.Save(filePath, shouldOpen));
                    // Exceptions from the save task are rethrown through Wait and land in the
                    // catch block below. A nested dispatcher frame keeps messages pumping until
                    // the save ends.
                    var progressTask = _progressService.RunProgressAsync(task, new TaskCriteria { ShouldRethrowExceptions = true }, new ProgressOptions(UserMessages.ExcelExport));
                    var frame = new DispatcherFrame();
                    // Clearing frame.Continue from the thread pool ends PushFrame once the
                    // progress task finishes, whether it succeeds or faults.
                    progressTask.ContinueWith(_ => frame.Continue = false, TaskScheduler.Default);
                    Dispatcher.PushFrame(frame);
                    // Wait rethrows a failure as AggregateException, and the catch below unwraps
                    // it through ReportSaveErrorResolver.
                    progressTask.Wait();
                }
            }
            catch (Exception ex)
            {
                if (!CommandLineUtility.IsCommandLineMode)
                {
                    _messageService.ShowReportErrorMessage(ReportSaveErrorResolver.Resolve(ex));
                }
                else
                {
                    throw new ReportException(ReportSaveErrorResolver.Resolve(ex));
                }
            }
        }
    }

    // Это собрано тут, т.к. код пошарен между CommonReportManager и ReportManager
    static class ReportSaveErrorResolver
    {
        /// <summary>
        /// Both values are matched against IOException.HResult below.
        /// </summary>
        private const int ErrorSharingViolation = unchecked((int)0x80070020); // -2147024864
        private const int ErrorLockViolation = unchecked((int)0x80070021); // -2147024863

        /// <summary>
        /// Unwraps to the innermost exception, including through an AggregateException from Wait. A
        /// full disk is checked first, then a sharing or lock violation on an IOException gives the
        /// file-in-use message.
        /// </summary>
        public static string Resolve(Exception ex)
        {
            var baseException = ex.GetBaseException();
            if (baseException.IsDiskFull())
            {
                return UserMessages.NotEnoughDiskSpace;
            }

            if (baseException is System.IO.IOException ioException)
            {
                // See: https://stackoverflow.com/questions/7405021/how-to-handle-alreadyopened-exception-without-using-exception-messages
                // See: https://docs.microsoft.com/en-us/dotnet/api/system.io.file.open?redirectedfrom=MSDN&view=netframework-4.8#System_IO_File_Open_System_String_System_IO_FileMode_
                // an I/O error, such as specifying FileMode.CreateNew when the file specified by path already exists. -or-
                // The stream is already open.
                if (ioException.HResult == ErrorSharingViolation ||
                    ioException.HResult == ErrorLockViolation)
                {
                    return UserMessages.ExcelExportFileInUse;
                }
            }

            // Any other failure shows the innermost exception's own message unchanged.
            return baseException.Message;
        }
    }
}
