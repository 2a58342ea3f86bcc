/*
 * Holds no data; the type itself is the whole message.
 */
using System.Windows.Controls;
using Soltenor.Core.Segments;

namespace Soltenor.Core.Messages.Segments
{
    public class SegmentEditorUpdateMessage 
    {
    }
}
