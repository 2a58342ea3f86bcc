/*
 * Exposes notification preferences from the presentation's user settings store, and is exported
 * through MEF as INotificationSettings. Getters read straight from Settings.Default with no
 * caching, and every setter writes the value and then calls SafeSave, so each assignment is
 * persisted on its own. LastSkipVersion is stored as a string and parsed into a Version on each
 * read, with a repair step for values that cannot be parsed that way.
 */
using System;
using System.ComponentModel.Composition;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;
using Soltenor.Utilities.Extensions;
using Settings = Soltenor.Presentation.Properties.Settings;

namespace Soltenor.Presentation.ConfigurationSettings.Implementations
{
    [Export(typeof (INotificationSettings))]
    internal class NotificationSettings : INotificationSettings
    {
        public string InstalledVersion
        {
            get { return Settings.Default.InstalledVersion; }
            set
            {
                Settings.Default.InstalledVersion = value;
                Settings.Default.SafeSave();
            }
        }

        public bool SkipNotificationAboutNextVersion
        {
            get { return Settings.Default.SkipNotificationAboutNextVersion; }
            set
            {
                Settings.Default.SkipNotificationAboutNextVersion = value;
                Settings.Default.SafeSave();
            }
        }

        public DateTime NextNotificationTime
        {
            get { return Settings.Default.NextNotificationTime; }
            set
            {
                Settings.Default.NextNotificationTime = value;
                Settings.Default.SafeSave();
            }
        }

        public int SkipUpdateNotificationCount
        {
            get { return Settings.Default.SkipUpdateNotificationCount; }
            set
            {
                Settings.Default.SkipUpdateNotificationCount = value;
                Settings.Default.SafeSave();
            }
        }

        public int LimitSkipNotificationCount
        {
            // Fixed at 4 in code, not read from the store, so it cannot be changed by editing user
            // settings.
            get { return 4; }
        }

        public Version LastSkipVersion
        {
            get
            {
                // The Version string constructor needs at least a major and a minor part, so a
                // stored value such as "3" would throw. A value with no dot is therefore reset to
                // "1.0" and saved before parsing.
                if (!Settings.Default.LastSkipVersion.Contains("."))
                {
                    Settings.Default.LastSkipVersion = "1.0";
                    Settings.Default.SafeSave();
                }

                return new Version(Settings.Default.LastSkipVersion);
            }
            set
            {
                // Stored as Version.ToString, so a Version of 2.1 is written as "2.1" and passes
                // the dot check on the next read.
                Settings.Default.LastSkipVersion = value.ToString();
                Settings.Default.SafeSave();
            }
        }
    }
}
