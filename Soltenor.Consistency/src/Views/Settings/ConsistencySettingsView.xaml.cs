/*
 * Exported settings view; composition injects its view model through the write-only ViewModel
 * property, which becomes the DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Soltenor.Consistency.ViewModels.Settings;

namespace Soltenor.Consistency.Views.Settings
{
    [Export]
    public partial class ConsistencySettingsView : UserControl
    {
        [Import]
        public ConsistencySettingsViewModel ViewModel { set => DataContext = value; }

        public ConsistencySettingsView() => InitializeComponent();
    }
}
