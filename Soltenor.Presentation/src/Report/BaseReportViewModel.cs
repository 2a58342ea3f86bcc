using System.Linq;
using System.Windows;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Mvvm;
using Soltenor.Utilities.Logs;
using Soltenor.Presentation.UI.Services.Interfaces;
using Soltenor.Resources.Presentation;

namespace Soltenor.Presentation.Report
{
    /// <summary>
    /// Base for report view models: holds the shared services and opens report windows so that a
    /// failure ends in a message, never an unhandled exception.
    /// </summary>
    public abstract class BaseReportViewModel : ViewModelBase
    {
        protected readonly IBlFileService _blFileService;

        protected readonly IWindowViewService _windowViewService;

        protected readonly IMessageService _messageService;

        protected readonly ILogger _logger;

        protected BaseReportViewModel(IBlFileService blFileService, IWindowViewService windowViewService, IMessageService messageService, ILogger logger)
        {
            _blFileService = blFileService;
            _windowViewService = windowViewService;
            _messageService = messageService;
            _logger = logger;
        }

        protected void ShowReportView(string title)
        {
            ShowReportView(_windowViewService.GetReportView(title));
        }

        /// <summary>
        /// Shows an already-constructed report window, guarded like
        /// <see cref="ShowReportView(string)"/>. Used where the window must be
        /// built ahead of time, while the checking is still running, before it
        /// is actually opened.
        /// </summary>
        protected void ShowReportView(Window reportWindow)
        {
            try
            {
                // ShowDialog blocks until the window closes, so exceptions raised while it is open
                // are also caught below.
                reportWindow.ShowDialog();
            }
            catch (System.InsufficientMemoryException)
            {
                ShowMessageSafe(UserMessages.NotEnoughMemory);
            }
            catch (Soltenor.Core.Exceptions.NetworkBusyException)
            {
                ShowMessageSafe(UserMessages.NetworkBusyExceptionMessage);
            }
            catch (System.Exception reportException)
            {
                // The logger is guarded so that a logging failure still lets the user see the
                // error message.
                try
                {
                    _logger.Error(reportException);
                }
                catch
                {
                    // Crash-safe: a logger failure must not leave the error
                    // message dialog unshown.
                    CrashFileLogger.Log(
                        reportException,
                        "BaseReportViewModel.ShowReportView");
                }
                ShowMessageSafe(UserMessages.UnknownProblemWithReport);
            }
        }

        /// <summary>
        /// Shows the error message via the standard message service; if that
        /// itself fails, falls back to a native message box so the user still
        /// sees the failure instead of the exception vanishing silently.
        /// </summary>
        private void ShowMessageSafe(string message)
        {
            try
            {
                // If the message service throws, the native MessageBox below is used as a
                // fallback.
                _messageService.ShowErrorMessage(message);
            }
            catch
            {
                // The gate suppresses reentrant fallback dialogs so concurrent
                // failures never stack them; a suppressed one is logged to file.
                if (!Soltenor.Utilities.App.ErrorDialogGate.TryEnter())
                {
                    try
                    {
                        CrashFileLogger.LogToFile(
                            new System.InvalidOperationException(
                                "Suppressed fallback error dialog: " + message),
                            "BaseReportViewModel.ShowMessageSafe.Suppressed");
                    }
                    catch
                    {
                        // Last-resort path must never crash.
                    }
                    return;
                }

                try
                {
                    System.Windows.MessageBox.Show(
                        message,
                        UserMessages.ErrorCaption,
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Error);
                }
                catch
                {
                    // Last-resort path must never crash.
                }
                finally
                {
                    // Released in finally so that a MessageBox failure cannot leave the gate
                    // closed for later errors.
                    Soltenor.Utilities.App.ErrorDialogGate.Exit();
                }
            }
        }

        /// <summary>
        /// Reverts every translation unit whose target has unsaved changes in all loaded files.
        /// </summary>
        private void RollbackUnsavedChanges()
        {
            // Deferred query: the HasChanges filter is evaluated while the loop rolls back.
            var unsavedTus = _blFileService.GetLoadedFiles()
              .SelectMany(blFile => blFile.TranslationUnits, (blFile, tu) => new { blFile, tu })
              .Where(a => a.tu.Target.HasChanges)
              .Select(a => a.tu);

            foreach (var unsavedTu in unsavedTus)
                unsavedTu.Target.RollbackChanges();
        }
    }
}
