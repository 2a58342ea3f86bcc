/*
 * Takes text pieces, each flagged as highlighted or not, and outputs them into a Paragraph or as
 * inlines; Clear resets the writer.
 */
using System.Collections.Generic;
using System.Windows.Documents;

namespace Soltenor.Presentation.CustomControls.UiBuilders
{
    public interface IElementUiWriter
    {
        void Write(string value, bool isHighlighted);

        void Save(Paragraph paragraph);

        IEnumerable<Inline> GetInlines();

        void Clear();
    }
}
