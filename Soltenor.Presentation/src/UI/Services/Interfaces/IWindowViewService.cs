/*
 * Declares the contract for getting windows and views. Most methods return a WPF Window for the
 * caller to handle, while GetSelectLanguageView returns an ISelectLanguageView and ShowFileViewer
 * returns nothing.
 */
using System.Collections.ObjectModel;
using System.Windows;
using Soltenor.CloudIntegration;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Presentation.Languages.Views;
using Soltenor.Presentation.Problems.Models;
using Soltenor.Utilities.Languages;

namespace Soltenor.Presentation.UI.Services.Interfaces
{
  public interface IWindowViewService
  {
    Window GetAboutView();
    Window GetReportView(string title);
    Window GetBackupOptionsView();
    Window GetProblemsView(ObservableCollection<Problem> problems);
    ISelectLanguageView GetSelectLanguageView(LanguagePair languagePair);
    /// <summary>
    /// If no index is passed, it is 0.
    /// </summary>
    void ShowFileViewer(IBlFile file, int index = 0);
    Window GetCloudWindow(CloudType cloudType);

    Window GetHotKeysWindow();
  }
}
