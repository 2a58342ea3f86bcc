/*
 * Code-behind of a MEF-exported WPF user control for the memoQ XLIFF filter tab; NonShared gives
 * each import its own instance.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Soltenor.Presentation.Protection;

namespace Soltenor.Data.Formats.Xliff.Memoq
{
    /// <summary>
    /// The memoQ XLIFF tab of the file filters.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MemoqXliffFiltersView : UserControl
    {
        /// <summary>
        /// Set-only: the imported view model becomes the DataContext the XAML binds to.
        /// </summary>
        [Import]
        public ProtectionSettingsViewModel ViewModel { set => DataContext = value; }

        public MemoqXliffFiltersView()
        {
            InitializeComponent();
        }
    }
}
