/*
 * Carries no data; Default is a single shared instance of it.
 */
namespace Soltenor.Core.Messages.Files
{
    public class FilesListChangedMessage
    {
        public static FilesListChangedMessage Default = new FilesListChangedMessage();
    }
}
