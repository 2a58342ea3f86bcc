/*
 * Code-behind of a MEF-exported WPF user control for the Logoport XLIFF filter tab; NonShared
 * gives each import its own instance.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Soltenor.Presentation.Protection;

namespace Soltenor.Data.Formats.Xliff.Logoport
{
    /// <summary>
    /// The Logoport XLIFF tab of the file filters.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class LogoportXliffFiltersView : UserControl
    {
        /// <summary>
        /// Set-only: the imported view model becomes the DataContext the XAML binds to.
        /// </summary>
        [Import]
        public ProtectionSettingsViewModel ViewModel { set => DataContext = value; }

        public LogoportXliffFiltersView()
        {
            InitializeComponent();
        }
    }
}
