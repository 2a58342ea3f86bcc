using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Soltenor.Data.Formats.Xliff.Memoq
{
    /// <summary>
    /// The memoQ XLIFF tab of the file filters.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MemoqXliffFiltersView : UserControl
    {
        public MemoqXliffFiltersView()
        {
            InitializeComponent();
        }
    }
}
