// Stand-in for DevExpress.Xpf.Core (DevExpress WPF core): DXWindow, DXMessageBox, DXTabControl/DXTabItem, WaitIndicator, ThemeManager.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace DevExpress.Xpf.Core
{
    public class DXWindow : Window { }

    public static class DXMessageBox
    {
        public static MessageBoxResult Show(FrameworkElement owner, string messageBoxText, string caption, MessageBoxButton button,
            MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options)
        {
            var window = owner == null ? null : Window.GetWindow(owner);
            return window == null
                ? MessageBox.Show(messageBoxText, caption, button, icon, defaultResult, options)
                : MessageBox.Show(window, messageBoxText, caption, button, icon, defaultResult, options);
        }
    }

    /// <summary>Tab host; Items is an observable list of the tab views.</summary>
    [ContentProperty(nameof(Items))]
    public class DXTabControl : Control
    {
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register(nameof(SelectedIndex), typeof(int), typeof(DXTabControl),
            new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(DXTabControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(System.Collections.IEnumerable), typeof(DXTabControl));
        public static readonly DependencyProperty ItemHeaderTemplateProperty = DependencyProperty.Register(nameof(ItemHeaderTemplate), typeof(DataTemplate), typeof(DXTabControl));

        public ObservableCollection<object> Items { get; } = new ObservableCollection<object>();
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        /// <summary>The tabs' items when set (Items is then unused).</summary>
        public System.Collections.IEnumerable ItemsSource { get => (System.Collections.IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        /// <summary>Each tab's header; its DataContext is the item (a view, or an item of ItemsSource).</summary>
        public DataTemplate ItemHeaderTemplate { get => (DataTemplate)GetValue(ItemHeaderTemplateProperty); set => SetValue(ItemHeaderTemplateProperty, value); }
    }

    public class DXTabItem : HeaderedContentControl { }

    public class WaitIndicator : ContentControl
    {
        public static readonly DependencyProperty DeferedVisibilityProperty = DependencyProperty.Register(nameof(DeferedVisibility), typeof(bool), typeof(WaitIndicator));

        public bool DeferedVisibility { get => (bool)GetValue(DeferedVisibilityProperty); set => SetValue(DeferedVisibilityProperty, value); }
    }

    public static class ThemeManager
    {
        public static readonly DependencyProperty ThemeNameProperty = DependencyProperty.RegisterAttached("ThemeName", typeof(string), typeof(ThemeManager),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static string ApplicationThemeName { get; set; }
        public static string GetThemeName(DependencyObject d) => (string)d.GetValue(ThemeNameProperty);
        public static void SetThemeName(DependencyObject d, string value) => d.SetValue(ThemeNameProperty, value);
    }
}
