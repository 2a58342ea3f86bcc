/*
 * Wraps the Save and Upgrade calls of ApplicationSettingsBase so that any exception goes to
 * CrashFileLogger with a context label and the caller continues.
 */
using System;
using System.Configuration;
using Soltenor.Utilities.Logs;

namespace Soltenor.Utilities.Extensions
{
    /// <summary>
    /// Saving or upgrading the user settings file logs a failure instead of throwing.
    /// </summary>
    public static class SettingsExtensions
    {
        public static void SafeSave(this ApplicationSettingsBase settings)
        {
            try
            {
                settings.Save();
            }
            catch (Exception ex)
            {
                // Every exception type is caught; the label tells the two operations apart in the
                // log.
                CrashFileLogger.Log(ex, "Settings save");
            }
        }

        public static void SafeUpgrade(this ApplicationSettingsBase settings)
        {
            try
            {
                settings.Upgrade();
            }
            catch (Exception ex)
            {
                CrashFileLogger.Log(ex, "Settings upgrade");
            }
        }
    }
}
