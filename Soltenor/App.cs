/*
 * Starts the WPF application. It keeps the start arguments given to its constructor. At startup it
 * sets the UI culture and the DevExpress theme, then runs the Bootstrapper with those arguments.
 */
using System.Windows;
using DevExpress.Xpf.Core;
using Soltenor.Presentation.ConfigurationSettings.Utilities;
using Soltenor.Presentation.DevExpressExtensions;

namespace Soltenor
{
    public partial class App : Application
    {
        private readonly StartArguments _arguments;

        public App(StartArguments arguments)
        {
            _arguments = arguments;
            InitializeComponent();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            UiCultureUtility.SetUiCulture();
            ThemeManager.ApplicationThemeName = DevExpressThemeProvider.Current;
            new Bootstrapper(_arguments).Run();
        }
    }
}
