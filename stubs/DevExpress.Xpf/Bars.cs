// Stand-in for DevExpress.Xpf.Bars (DevExpress WPF bars): BarManager, Bar, BarItem/BarButtonItem, ToolBarControl, ItemClick args.
// A bar (a Bar of a BarManager, shown above its content, or a ToolBarControl) is a WPF ToolBar whose items are buttons
// (Themes/Generic.xaml); a click raises the item's ItemClick, then runs its Command with its CommandParameter.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;

namespace DevExpress.Xpf.Bars
{
    /// <summary>Hosts its content (Content) and the bars declared for it (Bars), shown above the content.</summary>
    public class BarManager : ContentControl
    {
        static BarManager()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BarManager), new FrameworkPropertyMetadata(typeof(BarManager)));
            EventManager.RegisterClassHandler(typeof(BarManager), ButtonBase.ClickEvent, new RoutedEventHandler(BarItem.OnButtonClick));
        }

        public BarManager() => LogicalItems.Adopt(Bars, this, AddLogicalChild, RemoveLogicalChild);

        public ObservableCollection<Bar> Bars { get; } = new ObservableCollection<Bar>();

        protected override IEnumerator LogicalChildren
        {
            get
            {
                var children = new List<object>(Bars.Where(b => b.Parent == this));
                for (var content = base.LogicalChildren; content != null && content.MoveNext();) children.Add(content.Current);
                return children.GetEnumerator();
            }
        }
    }

    /// <summary>A bar of its items; its own items are its logical children (merged ones stay with their bar).</summary>
    [ContentProperty(nameof(Items))]
    public class Bar : FrameworkContentElement
    {
        public Bar() => LogicalItems.Adopt(Items, this, AddLogicalChild, RemoveLogicalChild);

        public ObservableCollection<BarItem> Items { get; } = new ObservableCollection<BarItem>();

        protected override IEnumerator LogicalChildren => Items.Where(i => i.Parent == this).GetEnumerator();

        /// <summary>Shows the items of <paramref name="bar"/> in this bar too, until UnMerge.</summary>
        public void Merge(Bar bar) { foreach (var item in bar.Items.Where(i => !Items.Contains(i)).ToList()) Items.Add(item); }
        public void UnMerge(Bar bar) { foreach (var item in bar.Items) Items.Remove(item); }
    }

    /// <summary>A bar of its own, placed in a view.</summary>
    [ContentProperty(nameof(Items))]
    public class ToolBarControl : Control
    {
        static ToolBarControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolBarControl), new FrameworkPropertyMetadata(typeof(ToolBarControl)));
            EventManager.RegisterClassHandler(typeof(ToolBarControl), ButtonBase.ClickEvent, new RoutedEventHandler(BarItem.OnButtonClick));
        }

        public ToolBarControl() => LogicalItems.Adopt(Items, this, AddLogicalChild, RemoveLogicalChild);

        public ObservableCollection<BarItem> Items { get; } = new ObservableCollection<BarItem>();

        protected override IEnumerator LogicalChildren => Items.Where(i => i.Parent == this).GetEnumerator();
    }

    /// <summary>An item of a bar, shown as a button (Content) enabled as IsEnabled and the Command say, visible while IsVisible.</summary>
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

        /// <summary>An item's button (its DataContext is the item) was clicked: ItemClick, once, before the button runs the Command.</summary>
        internal static void OnButtonClick(object sender, RoutedEventArgs e)
        {
            if (!(e.OriginalSource is Button button) || !(button.DataContext is BarItem item)) return;
            e.Handled = true;
            item.ItemClick?.Invoke(item, new ItemClickEventArgs(item));
        }
    }

    public class BarButtonItem : BarItem { }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);
    public class ItemClickEventArgs : RoutedEventArgs
    {
        public ItemClickEventArgs(BarItem item) => Item = item;
        public BarItem Item { get; }
    }

    /// <summary>Makes the items of an owner's list its logical children (an item already in a tree stays there), so they take the
    /// owner's DataContext and find its ancestors.</summary>
    internal static class LogicalItems
    {
        internal static void Adopt<T>(ObservableCollection<T> items, DependencyObject owner, Action<object> add, Action<object> remove) where T : DependencyObject =>
            items.CollectionChanged += (s, e) =>
            {
                foreach (var item in e.OldItems?.Cast<T>() ?? Enumerable.Empty<T>())
                    if (LogicalTreeHelper.GetParent(item) == owner) remove(item);
                foreach (var item in e.NewItems?.Cast<T>() ?? Enumerable.Empty<T>())
                    if (LogicalTreeHelper.GetParent(item) == null) add(item);
            };
    }
}
