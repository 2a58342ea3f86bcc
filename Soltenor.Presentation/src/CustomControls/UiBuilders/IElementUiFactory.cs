/*
 * Creates writers that render segment elements or copied objects into WPF inlines, a clipboard
 * writer, and a reader turning inlines back into elements.
 */
using Soltenor.Core.Segments;

namespace Soltenor.Presentation.CustomControls.UiBuilders
{
    public interface IElementUiFactory
    {
        IElementUiWriter CreateUiWriter(SegmentElement el, bool showHiddenFormatting);

        IElementUiWriter CreateUiWriter(CopyingObject obj, bool showHiddenFormatting);

        IElementUiWriter CreateClipboardWriter();

        IElementUiReader CreateReader(bool showHiddenFormatting);
    }
}
