/*
 * Code-behind of the TXML filters tab; it is not shared between imports, and its DataContext is
 * the imported protection settings view model.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Soltenor.Presentation.Protection;

namespace Soltenor.Data.Formats.Txml
{
    /// <summary>
    /// The TXML tab of the file filters.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class TxmlFiltersView : UserControl
    {
        [Import]
        public ProtectionSettingsViewModel ViewModel { set => DataContext = value; }

        public TxmlFiltersView()
        {
            InitializeComponent();
        }
    }
}
