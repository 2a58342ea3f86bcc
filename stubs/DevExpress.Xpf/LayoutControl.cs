// Stand-in for DevExpress.Xpf.LayoutControl (DevExpress WPF layout): GroupBox, LayoutGroup/LayoutControl, DockLayoutControl, LayoutItem.
// A group stacks its items; a LayoutItem shows its Label left of its content (Themes/Generic.xaml), the labels of a group in one
// column; a GroupBox is WPF's (header above a framed content).
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.LayoutControl
{
    public class GroupBox : System.Windows.Controls.GroupBox { }

    /// <summary>Stacks its items in Orientation; the labels of its items share one width.</summary>
    public class LayoutGroup : StackPanel
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(nameof(Header), typeof(object), typeof(LayoutGroup));

        public LayoutGroup() => System.Windows.Controls.Grid.SetIsSharedSizeScope(this, true);

        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
    }

    public class LayoutControl : LayoutGroup { }

    public class DockLayoutControl : DockPanel { }

    /// <summary>One labelled element of a layout group.</summary>
    public class LayoutItem : ContentControl
    {
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(nameof(Label), typeof(object), typeof(LayoutItem));

        static LayoutItem() => DefaultStyleKeyProperty.OverrideMetadata(typeof(LayoutItem), new FrameworkPropertyMetadata(typeof(LayoutItem)));

        public object Label { get => GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
    }
}
