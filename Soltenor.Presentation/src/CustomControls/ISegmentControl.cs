/*
 * Common surface of segment display controls: display settings, the bound SegmentViewModel and its
 * ISegment, highlight ranges, tag labels, and clearing the content.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using Soltenor.Core.Segments;

namespace Soltenor.Presentation.CustomControls
{
    public interface ISegmentControl
    {
        bool ShowHiddenFormatting { get; }

        Color HiddenSymbolsColor { get; }

        string SegmentFontFamily { get; }

        double SegmentFontSize { get; }

        bool WrapText { get; }

        List<Label> GetTags();

        SegmentViewModel SegmentView { get; set; }

        ISegment Segment { get; }

        List<SegmentRange> Highlights { get; }

        void ClearContent();
    }
}
