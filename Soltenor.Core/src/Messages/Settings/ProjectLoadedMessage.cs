/*
 * No data; Instance is one shared object of this type.
 */
namespace Soltenor.Core.Messages.Settings
{
    public class ProjectLoadedMessage
    {
        public static ProjectLoadedMessage Instance = new ProjectLoadedMessage();
    }
}
