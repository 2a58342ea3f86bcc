/*
 * Adds editing over a WPF FlowDocument: selection, caret, paragraph and document access, selected
 * inlines and runs, and conversion between text pointers and integer offsets.
 */
using System.Collections.Generic;
using System.Windows.Documents;

namespace Soltenor.Presentation.CustomControls
{
    public interface ISegmentEditor : ISegmentControl
    {
        TextSelection Selection { get; }

        TextPointer CaretPosition { get; set; }

        Paragraph GetParagraph();

        FlowDocument GetDocument();

        List<Inline> GetSelectionInlines();

        List<Run> GetText();

        int GetOffset();

        int GetOffset(TextPointer pointer);

        void SetPosition(int offset);
    }
}
