/*
 * Declares the contract for messages shown to the user, built from text, project names, paths or
 * file counts. The methods that return MessageBoxResult hand the user's choice back so the caller
 * can branch on it.
 */
using System.Windows;

namespace Soltenor.Presentation.UI.Services.Interfaces
{
  public interface IMessageService
  {
    void ShowInformationMessage(string message);
    void ShowErrorMessage(string error);
    void ShowExclamationMessage(string exclamation);
    MessageBoxResult ShowSaveProjectMessage(string projectName);
    void ShowOpenProjectFailedMessage(string path, string errorMessage);
    void ShowLoadProfileFailedMessage(string path, string errorMessage);

    void ShowReportErrorMessage(string message);
    MessageBoxResult ShowSaveReportMessage();
    MessageBoxResult ShowApplySegmentChangesMessage();
    MessageBoxResult ShowOverwriteFilesConfirmation(int fileCount);
    MessageBoxResult ShowReloadFilesWithUnsavedChangesWarning(int fileCount);
  }
}
