using System.ComponentModel.Composition;
using Soltenor.Presentation.ConfigurationSettings.ViewModels;

namespace Soltenor.Presentation.Options
{
    /// <summary>
    /// The program's options: backup, auto-save, interface language, tags, segment font, hidden
    /// formatting, report theme and rendering.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class OptionsView
    {
        [ImportingConstructor]
        public OptionsView(OptionsSettingsViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
