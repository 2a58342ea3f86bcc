using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Soltenor.Data.Formats.Txml
{
    /// <summary>
    /// The TXML tab of the file filters.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class TxmlFiltersView : UserControl
    {
        public TxmlFiltersView()
        {
            InitializeComponent();
        }
    }
}
