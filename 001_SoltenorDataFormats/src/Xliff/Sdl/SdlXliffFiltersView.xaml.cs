using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Soltenor.Data.Formats.Xliff.Sdl
{
    /// <summary>
    /// The SDLXLIFF tab of the file filters.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SdlXliffFiltersView : UserControl
    {
        public SdlXliffFiltersView()
        {
            InitializeComponent();
        }
    }
}
