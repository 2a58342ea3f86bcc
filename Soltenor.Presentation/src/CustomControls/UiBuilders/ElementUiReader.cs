/*
 * Converts an inline from the segment editor back into a segment element. A Run becomes a text
 * element. Any other inline is treated as an InlineUIContainer holding a Label whose Tag carries a
 * TagCopyingObject; its serialized tag is deserialized into the type named by its type name. A
 * container whose structure does not match throws.
 */
using System;
using System.Windows.Controls;
using System.Windows.Documents;
using Soltenor.Core.Segments;
using Soltenor.Server.Contracts.Utilities;

namespace Soltenor.Presentation.CustomControls.UiBuilders
{
    class ElementUiReader : IElementUiReader
    {
        public SegmentElement Read(Inline inline)
        {
            var run = inline as Run;
            return run == null ? ReadTag ( inline as InlineUIContainer ) : ReadText( run );
        }

        /// <summary>
        /// The formatting mode has no effect when reading.
        /// </summary>
        public void SetFormattingMode(bool showHiddenFormatting)
        {
        }

        private SegmentElement ReadText(Run run)
        {
            return new TextSegmentElement(run.Text);
        }

        private static SegmentElement ReadTag(InlineUIContainer container)
        {
            if (!(container.Child is Label))
            {
                throw new Exception("Incorrect tag segment structure in segment editor");
            }

            var copyingObject = container.Tag as TagCopyingObject;
            if (copyingObject == null)
            {
                throw new Exception( "Tag copying object is missed for tag segment in segment editor" );
            }

            return (SegmentElement)JsonUtility.DeserializedString(copyingObject.TagFullInfo, Type.GetType(copyingObject.TagType));
        }
    }


}
