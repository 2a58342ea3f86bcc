using System.ComponentModel.Composition;
using Soltenor.Presentation.ConfigurationSettings.ViewModels;

namespace Soltenor.Presentation.Options
{
    /// <summary>
    /// The backup and auto-save options.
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
