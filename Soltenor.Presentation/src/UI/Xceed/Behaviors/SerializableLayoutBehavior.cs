using System.Windows;
using CommonServiceLocator;
using Microsoft.Xaml.Behaviors;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;
using Xceed.Wpf.DataGrid;
using Xceed.Wpf.DataGrid.Settings;

namespace Soltenor.Presentation.UI.Xceed.Behaviors
{
  // Behavior that persists and restores DataGrid layout on load/unload using user settings repository
  public class SerializableLayoutBehavior: Behavior<DataGridControl>
  {
    private readonly IReportGridLayoutService _layoutService;
    /// <summary>
    /// Makes repeated Loaded events, such as re-entering the visual tree, load the layout only once
    /// per attach.
    /// </summary>
    private bool _layoutLoaded;

    public SerializableLayoutBehavior()
    {
      _layoutService = ServiceLocator
        .Current
        .GetInstance<IReportGridLayoutService>();
    }

    // Attach handlers for Loaded and Unloaded events
    protected override void OnAttached()
    {
      base.OnAttached();
      AssociatedObject.Unloaded += SaveLayout;
      AssociatedObject.Loaded += LoadLayout;
    }

    // Detach handlers and trigger a final save
    protected override void OnDetaching()
    {
      AssociatedObject.Unloaded -= SaveLayout;
      AssociatedObject.Loaded -= LoadLayout;

      // A save also runs on detach, because Unloaded may not fire before the behavior is removed.
      SaveLayout(this, new RoutedEventArgs());

      _layoutLoaded = false;

      base.OnDetaching();
    }

    // Load saved grid layout if available, otherwise remove the stored layout data
    void LoadLayout(object sender, RoutedEventArgs e)
    {
      if (_layoutLoaded)
        return;

      try
      {
        // Layouts are stored by the grid's Name, so each grid needs a distinct, stable Name.
        var repository = _layoutService.LoadLayout(AssociatedObject.Name);

        AssociatedObject.LoadUserSettings(repository, GetLayoutSaveSettings());
        _layoutLoaded = true;
      }
      catch
      {
        // Stored data that cannot be loaded is removed, so the next save writes a fresh layout.
        _layoutService.RemoveLayoutData(AssociatedObject.Name);
      }
    }

    // Save grid layout to persistent settings
    void SaveLayout(object sender, RoutedEventArgs e)
    {
      var repository = new SettingsRepository();

      AssociatedObject.SaveUserSettings(repository, GetLayoutSaveSettings());

      try
      {
        _layoutService.SaveLayout(AssociatedObject.Name, repository);
      }
      catch
      {
        _layoutService.RemoveLayoutData(AssociatedObject.Name);
      }
    }

    // Return the settings scope for layout serialization
    static UserSettings GetLayoutSaveSettings()
    {
      // The flag value selects which layout parts are saved and loaded; both directions use it so
      // they always match.
      return (UserSettings)272;
    }
  }
}
