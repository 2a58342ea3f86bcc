/*
 * Segment control that accepts extra UI elements and redeclares FlowDirection with new.
 */
using System.Windows;

namespace Soltenor.Presentation.CustomControls
{
    public interface ISegmentViewer : ISegmentControl
    {
        new FlowDirection FlowDirection { get; set; }

        void AddUiElement(UIElement element);
    }
}
