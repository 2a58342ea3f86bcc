/*
 * Settings view whose imported view model is written straight into its DataContext for binding.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Soltenor.Custom.ViewModels.Settings;

namespace Soltenor.Custom.Views.Settings
{
    [Export]
    public partial class CustomSettingsView : UserControl
    {
        [Import]
        public CustomSettingsViewModel ViewModel { set => DataContext = value; }

        public CustomSettingsView() => InitializeComponent();
    }
}
