// Stand-in for DevExpress.Xpf.Bars (DevExpress WPF bars): BarManager, Bar, BarItem/BarButtonItem, ToolBarControl, ItemClick args.
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace DevExpress.Xpf.Bars
{
    /// <summary>Hosts its content (Content) and the bars declared for it (Bars).</summary>
    public class BarManager : ContentControl
    {
        public ObservableCollection<Bar> Bars { get; } = new ObservableCollection<Bar>();
    }

    [ContentProperty(nameof(Items))]
    public class Bar : FrameworkContentElement
    {
        public ObservableCollection<BarItem> Items { get; } = new ObservableCollection<BarItem>();

        /// <summary>Shows the items of <paramref name="bar"/> in this bar too, until UnMerge.</summary>
        public void Merge(Bar bar) { foreach (var item in bar.Items.Where(i => !Items.Contains(i)).ToList()) Items.Add(item); }
        public void UnMerge(Bar bar) { foreach (var item in bar.Items) Items.Remove(item); }
    }

    [ContentProperty(nameof(Items))]
    public class ToolBarControl : Control
    {
        public ObservableCollection<BarItem> Items { get; } = new ObservableCollection<BarItem>();
    }

    public abstract class BarItem : FrameworkContentElement
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(nameof(Content), typeof(object), typeof(BarItem));
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(BarItem));
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(BarItem));
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register(nameof(IsVisible), typeof(bool), typeof(BarItem), new PropertyMetadata(true));

        public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }

        public event ItemClickEventHandler ItemClick;
    }

    public class BarButtonItem : BarItem { }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);
    public class ItemClickEventArgs : RoutedEventArgs
    {
        public ItemClickEventArgs(BarItem item) => Item = item;
        public BarItem Item { get; }
    }
}
