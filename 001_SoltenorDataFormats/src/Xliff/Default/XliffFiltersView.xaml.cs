using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Soltenor.Data.Formats.Xliff.Default
{
    /// <summary>
    /// The XLIFF tab of the file filters.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class XliffFiltersView : UserControl
    {
        public XliffFiltersView()
        {
            InitializeComponent();
        }
    }
}
