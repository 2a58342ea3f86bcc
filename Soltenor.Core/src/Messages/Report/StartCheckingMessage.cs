/*
 * Empty type; nothing is carried beyond the type itself.
 */
namespace Soltenor.Core.Messages.Report
{
    public class StartCheckingMessage
    {
    }
}
