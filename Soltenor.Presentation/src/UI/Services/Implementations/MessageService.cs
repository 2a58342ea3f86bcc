/*
 * Turns requests for information, error, confirmation and warning dialogs into DXMessageBox calls.
 * Each method builds a MessageInfo with a button set, icon and default answer, then passes it to
 * one private Show. Show sends non-error messages straight to the box. Error messages go through
 * the shared ErrorDialogGate, which can suppress them. Only error messages can be suppressed, and
 * every public method that shows one returns void, so the DefaultResult returned on suppression is
 * discarded.
 */
using System.Windows;
using Soltenor.Presentation.Domain.MessagesInfo;
using Soltenor.Presentation.UI.Services.Interfaces;

namespace Soltenor.Presentation.UI.Services.Implementations
{
    using System;
    using global::DevExpress.Xpf.Core;
    using System.ComponentModel.Composition;
    using Soltenor.Resources.Presentation;
    using Soltenor.Utilities.App;
    using Soltenor.Utilities.Logs;

    [Export(typeof(IMessageService))]
    internal class MessageService : IMessageService
    {
        public void ShowInformationMessage(string message)
        {
            Show(new MessageInfo(message));
        }

        public void ShowErrorMessage(string error)
        {
            Show(new ErrorMessageInfo(error));
        }

        public void ShowExclamationMessage(string exclamation)
        {
            Show(new MessageInfo(exclamation) { Icon = MessageBoxImage.Exclamation });
        }

        /// <summary>
        /// Three-way answer with Yes preselected, unlike ShowSaveReportMessage, where No is
        /// preselected.
        /// </summary>
        public MessageBoxResult ShowSaveProjectMessage(string projectName)
        {
            var text = string.Format(UserMessages.ProjectCloseSaveChangesRequest, projectName);
            return Show(new MessageInfo(text)
            {
                Button = MessageBoxButton.YesNoCancel,
                Icon = MessageBoxImage.Question,
                DefaultResult = MessageBoxResult.Yes
            });
        }

        /// <summary>
        /// The format slots take the path first, then the error text. The result goes through
        /// ShowErrorMessage, so the error gate applies to it.
        /// </summary>
        public void ShowOpenProjectFailedMessage(string path, string errorMessage)
        {
            var text = string.Format(UserMessages.OpenProjectFail, path, errorMessage);
            ShowErrorMessage(text);
        }

        public void ShowLoadProfileFailedMessage(string path, string errorMessage)
        {
            var text = string.Format(UserMessages.CannotLoadProfile, path, errorMessage);
            ShowErrorMessage(text);
        }

        public MessageBoxResult ShowSaveReportMessage()
        {
            return Show(new MessageInfo(UserMessages.ReportCloseSaveChangesRequest)
            {
                Button = MessageBoxButton.YesNoCancel,
                Icon = MessageBoxImage.Question,
                DefaultResult = MessageBoxResult.No
            });
        }

        public MessageBoxResult ShowApplySegmentChangesMessage()
        {
            return Show(new MessageInfo(UserMessages.ApplyChangesConfirmation)
            {
                Button = MessageBoxButton.YesNo,
                Icon = MessageBoxImage.Question,
                DefaultResult = MessageBoxResult.Yes
            });
        }

        /// <summary>
        /// Gating applies because the info is an ErrorMessageInfo. Only the caption is set here.
        /// </summary>
        public void ShowReportErrorMessage(string message)
        {
            Show(new ErrorMessageInfo(message)
            {
                Caption = UserMessages.ExcelExportFailed
            });
        }

        /// <summary>
        /// The singular wording is used only for exactly one file. Any other count, including 0,
        /// uses the plural sentence, so 3 gives "3 files already exist". No is the default answer.
        /// </summary>
        public MessageBoxResult ShowOverwriteFilesConfirmation(int fileCount)
        {
            var text = fileCount == 1
                ? "1 file already exists. Do you want to overwrite it?"
                : $"{fileCount} files already exist. Do you want to overwrite them?";
            return Show(new MessageInfo(text)
            {
                Button = MessageBoxButton.YesNo,
                Icon = MessageBoxImage.Question,
                DefaultResult = MessageBoxResult.No
            });
        }

        /// <summary>
        /// Same singular/plural split as the overwrite prompt, with an exclamation icon and No as
        /// the default answer.
        /// </summary>
        public MessageBoxResult ShowReloadFilesWithUnsavedChangesWarning(int fileCount)
        {
            var text = fileCount == 1
                ? "1 file is currently open and has unsaved changes. Reloading will discard these changes. Continue?"
                : $"{fileCount} files are currently open and have unsaved changes. Reloading will discard these changes. Continue?";
            return Show(new MessageInfo(text)
            {
                Button = MessageBoxButton.YesNo,
                Icon = MessageBoxImage.Exclamation,
                DefaultResult = MessageBoxResult.No
            });
        }

        /// <summary>
        /// The type test picks the path: a MessageInfo that is not an ErrorMessageInfo is shown at
        /// once, with no gating.
        /// </summary>
        private static MessageBoxResult Show(MessageInfo info)
        {
            if (!(info is ErrorMessageInfo))
                return DXMessageBox.Show(info.Owner, info.Content, info.Caption, info.Button, info.Icon, info.DefaultResult, info.Options);

            // Error dialogs: drop an identical repeat fired within the dedupe window, and
            // refuse to stack a second modal on top of one that is already on screen.
            if (ErrorDialogGate.ShouldSuppressDuplicate(info.Content))
            {
                // The suppressed text is still written to the crash log, so dropped errors can
                // still be traced.
                CrashFileLogger.LogToFile(
                    new InvalidOperationException("Suppressed duplicate error dialog: " + info.Content),
                    "MessageService.Show.SuppressedDuplicateError");

                return info.DefaultResult;
            }

            // When entry is refused, the message is logged and dropped, not queued for later.
            if (!ErrorDialogGate.TryEnter())
            {
                CrashFileLogger.LogToFile(
                    new InvalidOperationException("Suppressed cascading error dialog: " + info.Content),
                    "MessageService.Show.SuppressedCascadingError");

                return info.DefaultResult;
            }

            try
            {
                return DXMessageBox.Show(info.Owner, info.Content, info.Caption, info.Button, info.Icon, info.DefaultResult, info.Options);
            }
            finally
            {
                // Exit runs in finally, so the gate is released even if the box throws. Without
                // it, later TryEnter calls could keep failing.
                ErrorDialogGate.Exit();
            }
        }
    }
}
