/*
 * Settings tab view bound to the protection settings view model, with the file filter tabs placed
 * into its FileFilterTabs host when it is constructed.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Soltenor.Presentation.UI.Tabs;

namespace Soltenor.Presentation.Protection
{
    [Export]
    public partial class ProtectionSettingsView : UserControl
    {
        [ImportingConstructor]
        public ProtectionSettingsView(ProtectionSettingsViewModel viewModel, IFileFilterTabsProvider fileFilterTabs)
        {
            InitializeComponent();
            DataContext = viewModel;
            StaticTabsHost.Populate(FileFilterTabs, fileFilterTabs.GetViews());
        }
    }
}
