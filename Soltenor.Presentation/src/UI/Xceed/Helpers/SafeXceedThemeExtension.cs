using System;
using System.Windows.Markup;
using CommonServiceLocator;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;

namespace Soltenor.Presentation.UI.Xceed.Helpers
{
    /// <summary>
    /// Provides the Xceed DataGrid theme from the configured report theme, falling back
    /// to the other theme when needed. Never throws out of ProvideValue.
    /// </summary>
    public class SafeXceedThemeExtension : MarkupExtension
    {
        /// <summary>
        /// Reads the setting at each XAML use, so a changed option affects only markup that is
        /// loaded afterwards.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            try
            {
                // A missing service locator or settings registration throws here and is caught
                // below.
                string requested = ServiceLocator.Current.GetInstance<IOptionsSettings>().ReportTheme;

                // A null from either resolver step, when no theme assembly loads, falls through to
                // the default below.
                global::Xceed.Wpf.DataGrid.Views.Theme theme =
                    XceedThemeResolver.CreateTheme(XceedThemeResolver.ResolveThemeName(requested));

                if (theme != null)
                {
                    return theme;
                }
            }
            catch
            {
                // Fall through to the safe default.
            }

            // Safe default: the Windows10 theme.
            return new global::Xceed.Wpf.DataGrid.ThemePack.Windows10Theme();
        }
    }
}
