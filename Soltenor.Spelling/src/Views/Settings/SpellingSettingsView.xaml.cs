/*
 * Settings view for spelling; MEF sets its view model by property import, which only assigns
 * DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Soltenor.Spelling.ViewModels.Settings;

namespace Soltenor.Spelling.Views.Settings
{
    [Export]
    public partial class SpellingSettingsView : UserControl
    {
        [Import]
        public SpellingSettingsViewModel ViewModel { set => DataContext = value; }

        public SpellingSettingsView() => InitializeComponent();
    }
}
