/*
 * Groups the configuration into five read-only sections: common, notification, options, paths and
 * window-state settings.
 */
namespace Soltenor.Presentation.ConfigurationSettings.Interfaces
{
    public interface IConfigSettings
    {
        ICommonSettings Common { get; }

        INotificationSettings Notification { get; }

        IOptionsSettings Options { get; }

        IPathsSettings Paths { get; }

        IWindowStatesSettings WindowStates { get; }
    }
}
