/*
 * Carries no data; only its type tells a receiver anything.
 */
namespace Soltenor.Core.Messages.Settings
{
    public class SettingsLoadedMessage
    {
    }
}
