/*
 * Declares an empty PendingChanges class with no members or behavior.
 */
namespace Soltenor.Presentation.Reports
{
    public class PendingChanges
    {
    }
}
