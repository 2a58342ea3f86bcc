/*
 * Carries no data; only its type tells a receiver anything.
 */
namespace Soltenor.Core.Messages.Files
{
    public class FilesClearMessage
    {
    }
}
