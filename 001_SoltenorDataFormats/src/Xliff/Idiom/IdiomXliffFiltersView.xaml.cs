using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Soltenor.Data.Formats.Xliff.Idiom
{
    /// <summary>
    /// The Idiom XLIFF tab of the file filters.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class IdiomXliffFiltersView : UserControl
    {
        public IdiomXliffFiltersView()
        {
            InitializeComponent();
        }
    }
}
