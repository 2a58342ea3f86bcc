/*
 * Code-behind of the TTX filters tab; each import creates a new instance, whose DataContext is set
 * to the imported protection settings view model.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Soltenor.Presentation.Protection;

namespace Soltenor.Data.Formats.Ttx
{
    /// <summary>
    /// The TTX tab of the file filters.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class TtxFiltersView : UserControl
    {
        [Import]
        public ProtectionSettingsViewModel ViewModel { set => DataContext = value; }

        public TtxFiltersView()
        {
            InitializeComponent();
        }
    }
}
