/*
 * Carries only a settable grid name string.
 */
namespace Soltenor.Core.Messages.Errors
{
    public class CollapseAllGroupsMessage
    {
        public string GridName { get; set; }
    }
}
