/*
 * Builds WPF paragraphs for a segment view model, with or without hidden formatting, and clipboard
 * paragraphs from copied objects or a segment.
 */
using System.Collections.Generic;
using System.Windows.Documents;
using Soltenor.Core.Segments;

namespace Soltenor.Presentation.CustomControls.UiBuilders
{
    public interface IUiBuilder
    {
        IElementUiFactory Factory { get; }

        int TagMode { get; }

        Paragraph BuildClipboardView(List<CopyingObject> objects);

        Paragraph BuildClipboardView(SegmentViewModel segment);

        Paragraph BuildUi(SegmentViewModel segment, bool showHiddenFormatting);
    }
}
