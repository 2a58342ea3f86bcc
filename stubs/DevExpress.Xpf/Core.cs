// Stand-in for DevExpress.Xpf.Core (DevExpress WPF core): DXWindow, DXMessageBox, DXTabControl/DXTabItem (a WPF TabControl and its
// tabs), WaitIndicator, ThemeManager.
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

    /// <summary>A tab control: one tab per item of Items (an observable list of the tab views), or of ItemsSource when it is set;
    /// ItemHeaderTemplate makes each tab's header, with the item as its DataContext.</summary>
    [ContentProperty(nameof(Items))]
    public class DXTabControl : TabControl
    {
        public static readonly DependencyProperty ItemHeaderTemplateProperty = DependencyProperty.Register(nameof(ItemHeaderTemplate), typeof(DataTemplate), typeof(DXTabControl));

        // ItemsSource left unset (or null) gives the tabs of Items.
        static DXTabControl() =>
            ItemsSourceProperty.OverrideMetadata(typeof(DXTabControl), new FrameworkPropertyMetadata(null, null, (d, value) => value ?? ((DXTabControl)d).Items));

        public DXTabControl() => CoerceValue(ItemsSourceProperty);

        public new ObservableCollection<object> Items { get; } = new ObservableCollection<object>();
        /// <summary>Each tab's header; its DataContext is the item (a view, or an item of ItemsSource).</summary>
        public DataTemplate ItemHeaderTemplate { get => (DataTemplate)GetValue(ItemHeaderTemplateProperty); set => SetValue(ItemHeaderTemplateProperty, value); }

        protected override DependencyObject GetContainerForItemOverride() => new DXTabItem();

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            if (element != item && element is TabItem tab && ItemHeaderTemplate?.LoadContent() is FrameworkElement header)
            {
                header.DataContext = item;
                tab.Header = header;
            }
        }
    }

    public class DXTabItem : TabItem { }

    /// <summary>Shown (Themes/Generic.xaml: a running progress bar over its content) while DeferedVisibility is true.</summary>
    public class WaitIndicator : ContentControl
    {
        public static readonly DependencyProperty DeferedVisibilityProperty = DependencyProperty.Register(nameof(DeferedVisibility), typeof(bool), typeof(WaitIndicator));

        static WaitIndicator() => DefaultStyleKeyProperty.OverrideMetadata(typeof(WaitIndicator), new FrameworkPropertyMetadata(typeof(WaitIndicator)));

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
