using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Soltenor.Data.Formats.Doc.Protection
{
    /// <summary>
    /// The DOC tab of the file filters.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class DocFiltersView : UserControl
    {
        public DocFiltersView()
        {
            InitializeComponent();
        }
    }
}
