using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Soltenor.Data.Formats.Xliff.Logoport
{
    /// <summary>
    /// The Logoport XLIFF tab of the file filters.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class LogoportXliffFiltersView : UserControl
    {
        public LogoportXliffFiltersView()
        {
            InitializeComponent();
        }
    }
}
