/*
 * Holds no data; the type itself is the whole message.
 */
namespace Soltenor.Core.Messages.Report
{
    public class EndCheckingMessage
    {
    }
}
