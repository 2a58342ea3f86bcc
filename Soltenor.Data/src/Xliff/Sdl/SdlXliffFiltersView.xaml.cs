/*
 * Code-behind of a MEF-exported WPF user control for the SDLXLIFF filter tab; NonShared gives each
 * import its own instance.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Soltenor.Presentation.Protection;

namespace Soltenor.Data.Formats.Xliff.Sdl
{
    /// <summary>
    /// The SDLXLIFF tab of the file filters.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SdlXliffFiltersView : UserControl
    {
        /// <summary>
        /// Set-only: the imported view model becomes the DataContext the XAML binds to.
        /// </summary>
        [Import]
        public ProtectionSettingsViewModel ViewModel { set => DataContext = value; }

        public SdlXliffFiltersView()
        {
            InitializeComponent();
        }
    }
}
