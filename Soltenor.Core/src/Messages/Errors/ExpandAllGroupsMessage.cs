/*
 * Carries only a grid name, the same shape as the collapse message.
 */
namespace Soltenor.Core.Messages.Errors
{
    public class ExpandAllGroupsMessage
    {
        public string GridName { get; set; }
    }
}
