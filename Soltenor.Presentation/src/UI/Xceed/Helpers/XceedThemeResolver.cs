using System;
using System.Reflection;
using System.Windows.Markup;
using CommonServiceLocator;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;
using Soltenor.Utilities.Logs;
using Xceed.Wpf.DataGrid.ThemePack;
using Xceed.Wpf.DataGrid.Views;

namespace Soltenor.Presentation.UI.Xceed.Helpers
{
    /// <summary>
    /// Resolves the Xceed DataGrid theme. "Version 2.x" needs PresentationFramework.Aero,
    /// "Version 3.x" needs PresentationFramework.Aero2. If the assembly of the requested
    /// theme cannot be loaded, the other theme is used instead.
    /// </summary>
    public static class XceedThemeResolver
    {
        public const string Theme2X = "Version 2.x";
        public const string Theme3X = "Version 3.x";

        private const string AeroAssemblyName = "PresentationFramework.Aero, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35";
        private const string Aero2AssemblyName = "PresentationFramework.Aero2, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35";

        /// <summary>
        /// Lazy so each assembly is probed at most once and only when a theme is first resolved.
        /// </summary>
        private static readonly Lazy<bool> AeroAvailable = new Lazy<bool>(() => CanLoad(AeroAssemblyName));
        private static readonly Lazy<bool> Aero2Available = new Lazy<bool>(() => CanLoad(Aero2AssemblyName));
        /// <summary>
        /// Not synchronised; two threads falling back at the same time could each log once.
        /// </summary>
        private static bool _fallbackLogged;

        /// <summary>
        /// Returns the theme name that will actually be applied: the requested one if its WPF
        /// assembly can be loaded, otherwise the other one, or null if neither can be loaded.
        /// Logs (once per process) whenever a fallback is applied.
        /// </summary>
        public static string ResolveThemeName(string requested)
        {
            string effective = ResolveThemeName(requested, AeroAvailable.Value, Aero2Available.Value);
            // Normalises the request the same way the overload does, so an unknown value counts as
            // a 3.x request when checking for a fallback.
            string requestedValue = requested == Theme2X ? Theme2X : Theme3X;

            // A null result, where neither assembly loads, is not logged here; the caller handles
            // it.
            if (effective != null && effective != requestedValue)
            {
                LogFallbackOnce(requestedValue, effective);
            }

            return effective;
        }

        /// <summary>
        /// Pure resolution decision based on the given assembly availability.
        /// </summary>
        public static string ResolveThemeName(string requested, bool aeroAvailable, bool aero2Available)
        {
            // Only an exact, case-sensitive match selects 2.x; null or any other string goes to
            // the 3.x branch.
            if (requested == Theme2X)
            {
                if (aeroAvailable)
                {
                    return Theme2X;
                }

                return aero2Available ? Theme3X : null;
            }

            // Anything else is treated as "Version 3.x" (including unknown values).
            if (aero2Available)
            {
                return Theme3X;
            }

            return aeroAvailable ? Theme2X : null;
        }

        /// <summary>
        /// Builds the concrete Xceed theme instance for a resolved theme name.
        /// </summary>
        public static Theme CreateTheme(string themeName)
        {
            // Any name other than the two constants, including null, gives null.
            if (themeName == Theme2X)
            {
                return new AeroNormalColorTheme();
            }

            if (themeName == Theme3X)
            {
                return new Windows10Theme();
            }

            return null;
        }

        private static bool CanLoad(string assemblyName)
        {
            try
            {
                // Loading by full strong name only succeeds for that exact identity.
                Assembly.Load(assemblyName);
                return true;
            }
            catch
            {
                // Assembly.Load(name) throws for an absent assembly.
                return false;
            }
        }

        /// <summary>
        /// Logs only the first fallback per process, whether or not that log call succeeds.
        /// </summary>
        private static void LogFallbackOnce(string requested, string effective)
        {
            if (_fallbackLogged)
            {
                return;
            }

            // Set before logging, so a throwing logger is not tried again on each later
            // resolution.
            _fallbackLogged = true;

            try
            {
                // Logging must never break theme resolution.
                ServiceLocator.Current.GetInstance<ILogger>()
                    .Error(new Exception("Xceed theme fallback: '" + requested + "' -> '" + effective +
                                         "'. WPF theme assembly of the requested theme is not loadable (PresentationFramework.Aero2 is absent on Windows 7 by design)."));
            }
            catch
            {
                // Swallow: this is a diagnostic, not a contract.
            }
        }
    }
}
