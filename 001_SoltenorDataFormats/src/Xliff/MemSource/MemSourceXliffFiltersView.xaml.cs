using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Soltenor.Data.Formats.Xliff.MemSource
{
    /// <summary>
    /// The MemSource XLIFF tab of the file filters.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MemSourceXliffFiltersView : UserControl
    {
        public MemSourceXliffFiltersView()
        {
            InitializeComponent();
        }
    }
}
