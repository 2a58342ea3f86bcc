/*
 * A read-only segment control that places UI elements in a panel inside a scroll viewer. Before
 * the base class builds the view, it sets the panel to either wrapped vertical flow or one
 * fixed-height horizontal line. When the viewer cannot scroll, mouse-wheel input goes to ancestor
 * elements.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Soltenor.Presentation.CustomControls;

public partial class SegmentViewer : SegmentControl, ISegmentViewer
{
    private readonly SegmentViewerPresenter _presenter;

    protected override SegmentPresenter Presenter => _presenter;

    public SegmentViewer()
    {
        _presenter = new SegmentViewerPresenter(this, _uiBuilder);
        InitializeComponent();
        ScrollHost.PreviewMouseWheel += OnPreviewMouseWheel;
    }

    FlowDirection ISegmentViewer.FlowDirection
    {
        get => FlowDirection;
        set => FlowDirection = value;
    }

    protected override void CreateSegmentView()
    {
        // Layout is set first so the base build fills a panel already matching the current
        // WrapText value.
        ApplyWrapLayout();
        base.CreateSegmentView();
    }

    public override List<Label> GetTags()
    {
        // The viewer shows no tags, so each call returns a new empty list.
        return [];
    }

    public override void ClearContent()
    {
        SegmentPanel.Children.Clear();
    }

    public void AddUiElement(UIElement element)
    {
        SegmentPanel.Children.Add(element);
    }

    private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        // The wheel event is marked handled so ScrollHost ignores it, then raised again from this
        // control so it bubbles to outer elements.
        if (ScrollHost.VerticalScrollBarVisibility == ScrollBarVisibility.Disabled || ScrollHost.ScrollableHeight <= 0)
        {
            e.Handled = true;
            var forwardedEventArgs = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = MouseWheelEvent
            };
            RaiseEvent(forwardedEventArgs);
        }
    }

    private void ApplyWrapLayout()
    {
        // A zero or negative size falls back to 14.
        var fontSize = SegmentFontSize > 0 ? SegmentFontSize : 14d;

        if (WrapText)
        {
            SegmentPanel.Orientation = Orientation.Vertical;
            // NaN lets the panel size itself to its content.
            SegmentPanel.Height = double.NaN;
            ScrollHost.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        }
        else
        {
            SegmentPanel.Orientation = Orientation.Horizontal;
            // A font size of 14 gives Math.Ceiling(23.8) = 24.
            SegmentPanel.Height = Math.Ceiling(fontSize * 1.7);
            ScrollHost.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
        }
    }
}
