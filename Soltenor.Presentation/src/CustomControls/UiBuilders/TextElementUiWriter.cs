/*
 * Writes each value as a plain Run into the shared inline list and records its highlight state
 * through an attached property, setting that property even when the value is false.
 */
using Soltenor.Presentation.CustomControls.UiBuilders;
using System.Windows.Controls;
using System.Windows.Documents;
using Soltenor.Presentation.UI.AttachedProperties;

namespace Soltenor.Presentation.CustomControls.UiBuilders
{
    internal class TextElementUiWriter : ElementUiWriter
    {
        protected override void WriteValue(string value, bool isHighlighted)
        {
            var run = new Run(value);
            SegmentEditorAttached.SetIsHighlighted(run, isHighlighted);

            _inlines.Add(run);
        }
    }
}
