// Stand-in for DevExpress.Xpf.LayoutControl (DevExpress WPF layout): GroupBox, LayoutGroup/LayoutControl, DockLayoutControl, LayoutItem.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.LayoutControl
{
    public class GroupBox : HeaderedContentControl { }

    /// <summary>Stacks its items in Orientation.</summary>
    public class LayoutGroup : StackPanel
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(nameof(Header), typeof(object), typeof(LayoutGroup));

        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
    }

    public class LayoutControl : LayoutGroup { }

    public class DockLayoutControl : DockPanel { }

    /// <summary>One labelled element of a layout group.</summary>
    public class LayoutItem : ContentControl
    {
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(nameof(Label), typeof(object), typeof(LayoutItem));

        public object Label { get => GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
    }
}
