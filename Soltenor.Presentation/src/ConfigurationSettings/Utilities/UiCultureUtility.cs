/*
 * Applies the language saved in the application settings as the formatting and UI culture, both
 * for the calling thread and as the default for threads created later.
 */
using System.Globalization;
using System.Threading;

namespace Soltenor.Presentation.ConfigurationSettings.Utilities
{
    public static class UiCultureUtility
    {
        public static void SetUiCulture()
        {
            string uiLanguage = Properties.Settings.Default.UiLanguage;
            // A null or unrecognized culture name makes the first constructor throw, and the empty
            // catch then leaves every culture unchanged.
            try
            {
                CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(uiLanguage);
                CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo(uiLanguage);
                Thread.CurrentThread.CurrentCulture = new CultureInfo(uiLanguage);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(uiLanguage);
            }
            catch
            {
            }
        }
    }
}
