using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Soltenor.Data.Formats.Ttx
{
    /// <summary>
    /// The TTX tab of the file filters.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class TtxFiltersView : UserControl
    {
        public TtxFiltersView()
        {
            InitializeComponent();
        }
    }
}
