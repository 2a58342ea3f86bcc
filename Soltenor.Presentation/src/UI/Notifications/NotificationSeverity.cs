/*
 * Three notification levels, numbered 0 to 2, so Info is the default value.
 */
namespace Soltenor.Presentation.UI.Notifications
{
    public enum NotificationSeverity
    {
        Info,
        Warning,
        Error
    }
}
