/*
 * No payload; a receiver learns only from the type itself.
 */
namespace Soltenor.Core.Messages.Report
{
    public class ReportShowingMessage
    {
    }
}
