/*
 * Supplies the text carried by a drag operation.
 */
namespace Soltenor.Presentation.Domain
{
    public interface IDragableObject
    {
        string DragText { get; }
    }
}
