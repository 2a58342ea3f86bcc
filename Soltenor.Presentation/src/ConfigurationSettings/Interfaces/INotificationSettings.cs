/*
 * Update-notification state: installed version, next notification time, a skip counter with a
 * read-only limit, and the last skipped version.
 */
using System;

namespace Soltenor.Presentation.ConfigurationSettings.Interfaces
{
    public interface INotificationSettings
    {
        string InstalledVersion { get; set; }

        bool SkipNotificationAboutNextVersion { get; set; }

        DateTime NextNotificationTime { get; set; }

        int SkipUpdateNotificationCount { get; set; }

        int LimitSkipNotificationCount { get; }

        Version LastSkipVersion { get; set; }
    }
}
