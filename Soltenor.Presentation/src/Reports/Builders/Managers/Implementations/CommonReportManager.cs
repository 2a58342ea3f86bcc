/*
 * Builds and saves search-result and pending-changes reports, either as one file or as one file
 * per language. Each public entry point takes the path from the arguments in command-line mode, or
 * from a save or folder dialog otherwise. It then filters the generic items down to the view-model
 * type that the report type needs and assigns them to the matching builder's input property before
 * calling Create or CreateByLanguages. The resulting report and path pairs go to SaveReport, which
 * writes them and then disposes every report. Failures are shown as messages in the UI and
 * rethrown in command-line mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Soltenor.Core.Exceptions;
using Soltenor.Core.Segments;
using Soltenor.Core.Tasks;
using Soltenor.Core.Tasks.TaskProgress;
using Soltenor.Core.Tasks.TaskProgress.Service.Interfaces;
using Soltenor.Presentation.CustomControls;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Projects.Services.Interfaces;
using Soltenor.Presentation.Report;
using Soltenor.Presentation.Report.PendingChanges;
using Soltenor.Presentation.Reports.Builders.Managers.Interfaces;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Implementations;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Interfaces;
using Soltenor.Presentation.UI.Services.Interfaces;
using Soltenor.Resources.Presentation;
using Soltenor.Utilities.App;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.System;

namespace Soltenor.Presentation.Reports.Builders.Managers.Implementations
{
    // This report manager serves separate reports with different logic.
    // These reports are: Search report and Pending changes report.

    [Export(typeof(ICommonReportManager))]
    internal class CommonReportManager : ICommonReportManager
    {
        private readonly IDialogService _dialogService;
        private readonly IMessageService _messageService;
        private readonly IProjectService _projectService;
        private readonly IProgressService _progressService;
        /// <summary>
        /// Maps each report type to its builder for CanCreateReport and GetDefaultReportName. Only
        /// Search and PendingChanges are keys, so the indexer throws KeyNotFoundException for any
        /// other type.
        /// </summary>
        private readonly Dictionary<ReportType, IReportBuilder> _reportBuildersDictionary;
        private readonly SearchResultReportBuilder _searchReportBuilder;
        private readonly PendingChangesReportBuilder _pendingChangesReportBuilder;
        private readonly ISystemUtils _systemUtils;

        [ImportingConstructor]
        public CommonReportManager(
            SearchResultReportBuilder searchReportBuilder,
            PendingChangesReportBuilder pendingChangesReportBuilder,
            IMessageService messageService,
            IDialogService dialogService,
            IProjectService projectService,
            IProgressService progressService,
            ISystemUtils systemUtils)
        {
            _searchReportBuilder = searchReportBuilder;
            _pendingChangesReportBuilder = pendingChangesReportBuilder;
            _messageService = messageService;
            _dialogService = dialogService;
            _projectService = projectService;
            _progressService = progressService;
            _systemUtils = systemUtils;
            _reportBuildersDictionary = new Dictionary<ReportType, IReportBuilder>
            {
                { ReportType.Search, _searchReportBuilder },
                { ReportType.PendingChanges, _pendingChangesReportBuilder }
            };
        }

        public bool CanCreateReport(ReportType reportType)
        {
            // Any type other than Search or PendingChanges throws KeyNotFoundException here
            // instead of returning false.
            return _reportBuildersDictionary[reportType].CanCreate();
        }

        public void CreateReport<T>(ReportArguments arguments, List<T> reportItems)
        {
            try
            {
                var isOk = true;
                var path = arguments.ReportPath;

                // If we are generating a report from the user interface, the optional path argument will be ignored and we'll ask the user.
                if (!CommandLineUtility.IsCommandLineMode)
                {
                    // SingleOrDefault gives null when no ReportWindow is active and throws if more
                    // than one is active; that exception is caught below and shown as a message.
                    var reportWindow = Application.Current.Windows.OfType<ReportWindow>().SingleOrDefault(x => x.IsActive);
                    var dialog = _dialogService.GetSaveReportFileDialog(GetDefaultReportName(arguments.ReportType));
                    // If the user cancels, isOk is false and nothing is built or saved.
                    isOk = dialog.ShowDialog(reportWindow);
                    path = dialog.FileName;
                }

                if (isOk)
                {
                    IReport report = null;

                    switch (arguments.ReportType)
                    {
                        case ReportType.Search:
                            // OfType silently drops items of any other type, so a list of
                            // PendingChangeViewModel passed with ReportType.Search yields an empty
                            // list rather than an error.
                            report = CreateSearchResultReport(reportItems.OfType<SearchTuViewModel>().ToList(), arguments);
                            break;
                        case ReportType.PendingChanges:
                            report = CreatePendingChangesReport(reportItems.OfType<PendingChangeViewModel>().ToList(), arguments);
                            break;
                        default:
                            throw new NotSupportedException("Invalid a report type.");
                    }

                    // A single report and path pair; the true flag is passed on to Save for this
                    // report.
                    var info = new[] { Tuple.Create(report, path) };
                    SaveReport(info, true);
                }
            }
            catch (Exception ex)
            {
                // In the UI the error ends as a message box; in command-line mode it is rethrown
                // with its stack intact.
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

        public void CreateReportsByLanguages<T>(ReportArguments arguments, List<T> reportItems)
        {
            string folder;
            try
            {
                var isOk = true;

                folder = arguments.ReportPath;

                // If we are generating a report from the user interface, the optional path argument will be ignored and we'll ask the user.
                if (!CommandLineUtility.IsCommandLineMode)
                {
                    // The active ReportWindow, if any, owns the folder dialog; folder is replaced
                    // by the chosen folder name.
                    var reportWindow = Application.Current.Windows.OfType<ReportWindow>().SingleOrDefault(x => x.IsActive);
                    var dialog = _dialogService.GetSelectReportFolderDialog();
                    isOk = dialog.ShowDialog(reportWindow);
                    folder = dialog.FileName;
                }

                if (isOk)
                {
                    Dictionary<string, IReport> reports = null;
                    switch (arguments.ReportType)
                    {
                        case ReportType.Search:
                            reports = CreateSearchResultReportByLanguages(reportItems.OfType<SearchTuViewModel>().ToList(), arguments);
                            break;
                        case ReportType.PendingChanges:
                            reports = CreatePendingChangesReportByLanguages(reportItems.OfType<PendingChangeViewModel>().ToList(), arguments);
                            break;
                        default:
                            throw new NotSupportedException("Invalid a report type.");
                    }

                    // Each language key becomes a file prefix. For example, folder C:\out, project
                    // P, builder UniqueName U and key "de" give C:\out\de_P_U.xls.
                    var info = reports.Select(r => new { r, path = _systemUtils.Path.Combine(folder, $"{GetDefaultReportName(arguments.ReportType, r.Key)}.xls") })
                                    .Select(a => Tuple.Create(a.r.Value, a.path));

                    // False is passed, so none of the per-language reports is flagged to open
                    // after saving.
                    SaveReport(info.ToArray(), false);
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

        private IReport CreateSearchResultReport(List<SearchTuViewModel> searchResults, ReportArguments arguments)
        {
            // The shared builder keeps this list after the call; each report request overwrites it
            // before Create.
            _searchReportBuilder.SearchResults = searchResults;
            return _searchReportBuilder.Create(arguments);
        }

        private IReport CreatePendingChangesReport(List<PendingChangeViewModel> pendingChanges, ReportArguments arguments)
        {
            // The list goes through AsObservable before being assigned, and it replaces whatever
            // the builder held from an earlier call.
            _pendingChangesReportBuilder.Changes = pendingChanges.AsObservable();
            return _pendingChangesReportBuilder.Create(arguments);
        }

        private Dictionary<string, IReport> CreateSearchResultReportByLanguages(List<SearchTuViewModel> searchResults, ReportArguments arguments)
        {
            _searchReportBuilder.SearchResults = searchResults;
            return _searchReportBuilder.CreateByLanguages(arguments);
        }

        private Dictionary<string, IReport> CreatePendingChangesReportByLanguages(List<PendingChangeViewModel> pendingChanges, ReportArguments arguments)
        {
            _pendingChangesReportBuilder.Changes = pendingChanges.AsObservable();
            return _pendingChangesReportBuilder.CreateByLanguages(arguments);
        }

        private string GetDefaultReportName(ReportType reportType, string language = null)
        {
            var reportName = _reportBuildersDictionary[reportType].UniqueName;
            var name = $"{_projectService.CurrentProject.Name}_{reportName}";
            // With a null or empty language the result is "Project_UniqueName"; with "fr" it
            // becomes "fr_Project_UniqueName".
            return string.IsNullOrEmpty(language) ? name : $"{language}_{name}";
        }

        /// <summary>
        /// Saves the pairs in array order. The first failure stops the loop, so later reports stay
        /// unsaved, but the finally block still disposes every report in the array. The UI shows a
        /// resolved message, and command-line mode raises ReportException.
        /// </summary>
        private void SaveReport(Tuple<IReport, string>[] reportInfo, bool openAfterSave)
        {
            try
            {
                Action saveAct = () =>
                {
                    foreach (var ri in reportInfo)
                    {
                        ri.Item1.Save(ri.Item2, openAfterSave);
                    }
                };

                if (CommandLineUtility.IsCommandLineMode)
                {
                    saveAct();
                }
                else
                {
                    // Saving runs off the UI thread so the progress window stays responsive. A
                    // nested dispatcher frame keeps messages pumping until the save ends.
                    var task = Task.Run(() => saveAct());
                    // ShouldRethrowExceptions makes a failed save fault the progress task, so the
                    // error reaches Wait below.
                    var progressTask = _progressService.RunProgressAsync(task, new TaskCriteria {ShouldRethrowExceptions = true}, new ProgressOptions(UserMessages.ExcelExport));
                    var frame = new DispatcherFrame();
                    // The continuation runs on the thread pool and clears frame.Continue, which
                    // lets PushFrame return once the progress task ends in any state.
                    progressTask.ContinueWith(_ => frame.Continue = false, TaskScheduler.Default);
                    // PushFrame blocks here but keeps processing dispatcher messages, so the
                    // progress window can update while the worker saves.
                    Dispatcher.PushFrame(frame);
                    // Wait rethrows a fault wrapped in AggregateException; Resolve unwraps it with
                    // GetBaseException.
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
            finally
            {
                foreach (var ri in reportInfo)
                {
                    // Runs whether saving succeeded or failed, so the reports handed in are always
                    // released here and callers must not use them afterwards.
                    ri.Item1.Dispose();
                }
            }
        }
    }
}
