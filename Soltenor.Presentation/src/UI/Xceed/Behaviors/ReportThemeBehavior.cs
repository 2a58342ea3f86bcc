using System.Windows;
using CommonServiceLocator;
using Microsoft.Xaml.Behaviors;
using Soltenor.Presentation.CustomControls;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;
using Soltenor.Presentation.UI.Xceed.Helpers;
using Xceed.Wpf.DataGrid;
using Xceed.Wpf.DataGrid.Views;

namespace Soltenor.Presentation.UI.Xceed.Behaviors
{
  // Behavior that reapplies the current options theme whenever the report window becomes visible
  public class ReportThemeBehavior : Behavior<DataGridControl>
  {
    private IOptionsSettings _settings;
    private ICommonSettings _commonSettings;
    private Window _window;
    private string _appliedTheme;
    private double _appliedContainerHeight;

    // Cache settings and subscribe to the Loaded event
    protected override void OnAttached()
    {
      base.OnAttached();

      var serviceLocator = ServiceLocator.Current;
      _settings = serviceLocator.GetInstance<IOptionsSettings>();
      _commonSettings = serviceLocator.GetInstance<ICommonSettings>();
      AssociatedObject.Loaded += OnLoaded;
    }

    protected override void OnDetaching()
    {
      AssociatedObject.Loaded -= OnLoaded;

      if (_window != null)
      {
        _window.IsVisibleChanged -= OnWindowVisibleChanged;
        _window = null;
      }

      base.OnDetaching();
    }

    // Apply themes and row height on first load and hook into window visibility
    void OnLoaded(object sender, RoutedEventArgs e)
    {
      ApplyTheme();
      ApplyRowHeight();
      SafeRefreshGroups();

      if (_window == null)
      {
        _window = Window.GetWindow(AssociatedObject);
        if (_window != null)
        {
          _window.IsVisibleChanged += OnWindowVisibleChanged;
        }
      }
    }

    // Reapply theme and row height whenever the window becomes visible
    void OnWindowVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if (!(bool) e.NewValue)
        return;

      // The theme is rebuilt only when the setting differs from the applied theme; row height is
      // always rechecked because font settings can change separately.
      if (_settings.ReportTheme != _appliedTheme)
      {
        ApplyTheme();
      }

      ApplyRowHeight();
    }

    // Refreshes DataGrid groups through a deferred refresh of the collection view
    private void SafeRefreshGroups()
    {
      var collectionView = AssociatedObject?.ItemsSource as DataGridCollectionView;
      if (collectionView == null || collectionView.Count == 0)
        return;

      // An empty deferral block forces one refresh on dispose, which regroups the items.
      using (collectionView.DeferRefresh())
      {
      }
    }

    void ApplyTheme()
    {
      if (AssociatedObject?.View == null)
        return;
      var tableView = AssociatedObject.View as TableflowView;

      if (tableView == null)
        return;

      var themeName = _settings.ReportTheme;
      var theme = XceedThemeResolver.CreateTheme(
        XceedThemeResolver.ResolveThemeName(themeName));
      if (theme != null)
      {
        tableView.Theme = theme;
      }

      _appliedTheme = themeName;
    }

    // Apply the DataTemplate segment font size to the grid's row height
    // so rows scale with the segment text regardless of selected theme.
    void ApplyRowHeight()
    {
      var tableView = AssociatedObject?.View as TableflowView;
      if (tableView == null)
        return;

      // A non-positive font size falls back to 14.
      var templateFontSize = _commonSettings.SegmentFontSize > 0
        ? _commonSettings.SegmentFontSize
        : 14d;

      var fontFamily = string.IsNullOrEmpty(_commonSettings.SegmentFontFamily)
        ? SegmentViewerPresenter.GetDefaultFontFamily()
        : new System.Windows.Media.FontFamily(_commonSettings.SegmentFontFamily);

      // Row height fits one text line plus 12 of padding; e.g. 14 × 1.2 line spacing rounds up to
      // 17, so 29.
      var requiredHeight = System.Math.Ceiling(templateFontSize * fontFamily.LineSpacing) + 12;
      if (requiredHeight != _appliedContainerHeight)
      {
        tableView.ContainerHeight = requiredHeight;
        _appliedContainerHeight = requiredHeight;
      }
    }
  }
}
