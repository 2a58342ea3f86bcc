/*
 * Converts a WPF Inline back into a SegmentElement; hidden-formatting mode can be switched after
 * creation.
 */
using System.Windows.Documents;
using Soltenor.Core.Segments;

namespace Soltenor.Presentation.CustomControls.UiBuilders
{
    public interface IElementUiReader
    {
        SegmentElement Read(Inline inline);

        void SetFormattingMode(bool showHiddenFormatting);
    }
}
