/*
 * Settings panel that MEF creates and fills; its bindings read the imported view model.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Soltenor.Terminology.ViewModels.Settings;

namespace Soltenor.Terminology.Views.Settings
{
    [Export]
    public partial class TerminologySettingsView : UserControl
    {
        /// <summary>
        /// Write-only; the model lives as DataContext.
        /// </summary>
        [Import]
        public TerminologySettingsViewModel ViewModel { set => DataContext = value; }

        public TerminologySettingsView() => InitializeComponent();
    }
}
