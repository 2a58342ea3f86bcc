/*
 * Builds or finds the application's secondary windows and hands them to callers, mostly resolving
 * views and view models from the service locator. Several methods parent the window to the main
 * window only once that window is loaded. The file viewer and the hot-keys window reuse an already
 * open instance, restoring it from minimized and bringing it forward. Most methods return the
 * window without showing it, leaving Show or ShowDialog to the caller. ShowFileViewer instead
 * shows the viewer itself and loads the file.
 */
using CommonServiceLocator;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Presentation.CloudIntegration.ViewModels;
using Soltenor.Presentation.CloudIntegration.Views;
using Soltenor.Presentation.Files.InternalViewer;
using Soltenor.Presentation.Help;
using Soltenor.Presentation.Languages.ViewModels;
using Soltenor.Presentation.Languages.Views;
using Soltenor.Presentation.Options;
using Soltenor.Presentation.Problems.Models;
using Soltenor.Presentation.Problems.Views;
using Soltenor.Presentation.Profiles;
using Soltenor.Presentation.Report;
using Soltenor.Presentation.Resources;
using Soltenor.Presentation.UI.Services.Interfaces;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.Logs;
using Soltenor.CloudIntegration;

namespace Soltenor.Presentation.UI.Services.Implementations;

[Export(typeof(IWindowViewService))]
internal class WindowViewService : IWindowViewService
{
    public Window GetAboutView()
    {
        var view = ServiceLocator.Current.GetInstance<AboutWindow>();

        var owner = Application.Current.MainWindow;
        // Owner is set only when the main window is loaded, because WPF refuses an owner window
        // that has never been shown. Otherwise the view is returned with no owner.
        if (owner is { IsLoaded: true })
        {
            view.Owner = owner;
        }

        return view;
    }

    public Window GetReportView(string title)
    {
        var view = ServiceLocator.Current.GetInstance<ReportWindow>();
        view.Title = BuildReportTitle(title);
        view.PrepareForShow();
        return view;
    }

    /// <summary>
    /// Appends the loaded profile name, plus a * when the profile is modified. A named profile also
    /// gets a " profile" suffix: base "Report" with a modified profile "Custom" gives "Report -
    /// Custom* profile". The default and blank profiles get no suffix. If no profile is loaded, or
    /// anything throws, the bare title is returned.
    /// </summary>
    private static string BuildReportTitle(string baseTitle)
    {
        try
        {
            var profileViewModel = ServiceLocator.Current.GetInstance<ProfileViewModel>();
            var profileName = profileViewModel.LoadedProfile;
            if (string.IsNullOrEmpty(profileName))
                return baseTitle;

            var unsavedIndicator = profileViewModel.IsProfileModified ? "*" : string.Empty;

            // The comparison is ordinal, so only an exact, case-sensitive match with the default
            // or blank profile name skips the suffix.
            if (string.Equals(profileName, HeaderMenu.DefaultProfile, StringComparison.Ordinal)
                || string.Equals(profileName, HeaderMenu.BlankProfile, StringComparison.Ordinal))
                return $"{baseTitle} - {profileName}{unsavedIndicator}";

            return $"{baseTitle} - {profileName}{unsavedIndicator} profile";
        }
        catch (Exception exception)
        {
            CrashFileLogger.Log(exception, "WindowViewService.BuildReportTitle");
            return baseTitle;
        }
    }

    public Window GetBackupOptionsView()
    {
        var view = ServiceLocator.Current.GetInstance<OptionsView>();
        return view;
    }

    public Window GetProblemsView(ObservableCollection<Problem> problems)
    {
        var problemsView = new ProblemsView();
        problemsView.SetProblems(problems);
        return problemsView;
    }

    public ISelectLanguageView GetSelectLanguageView(LanguagePair languagePair)
    {
        var viewModel = ServiceLocator.Current.GetInstance<SelectLanguagesViewModel>();
        viewModel.SetLanguagePair(languagePair);

        return new SelectLanguagesView { ViewModel = viewModel };
    }

    public void ShowFileViewer(IBlFile file, int index)
    {
        // SingleOrDefault assumes at most one viewer is open. A view model is assigned only to a
        // viewer created here.
        var fileViewer = Application.Current.Windows.OfType<FileViewer>().SingleOrDefault()
                         ?? new FileViewer
                         {
                             ViewModel = ServiceLocator.Current.GetInstance<InternalFileViewModel>()
                         };

        if (fileViewer.WindowState == WindowState.Minimized)
            fileViewer.WindowState = WindowState.Normal;

        if (fileViewer.IsVisible) fileViewer.Activate();
        else fileViewer.Show();

        // Load runs after the window is shown or activated, so an already open viewer switches to
        // the new file and index.
        fileViewer.ViewModel.Load(file, index);
    }

    public Window GetCloudWindow(CloudType cloudType)
    {
        var window = new CloudWindow
        {
            ViewModel = ServiceLocator.Current.GetInstance<CloudWindowViewModel>()
        };

        var owner = Application.Current.MainWindow;
        if (owner is { IsLoaded: true })
        {
            window.Owner = owner;
        }
        window.ViewModel.CloudType = cloudType;
        window.ViewModel.LoadCredentials();

        if (window.WindowState == WindowState.Minimized)
            window.WindowState = WindowState.Normal;

        if (window.IsVisible) window.Activate();

        return window;
    }

    public Window GetHotKeysWindow()
    {
        // Reuses an open hot-keys window. ??= creates a new one only when none exists.
        var view = Application.Current.Windows.OfType<HotKeysWindow>().SingleOrDefault();
        view ??= new HotKeysWindow();

        var owner = Application.Current.MainWindow;
        if (owner is { IsLoaded: true })
        {
            view.Owner = owner;
        }

        if (view.WindowState == WindowState.Minimized)
            view.WindowState = WindowState.Normal;

        // A hidden or newly created window is not shown here, so the caller must show it.
        if (view.IsVisible) view.Activate();

        return view;
    }
}
