/*
 * Code-behind of the XLIFF filters tab; every import yields a new instance, bound through
 * DataContext to the imported protection settings view model.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Soltenor.Presentation.Protection;

namespace Soltenor.Data.Formats.Xliff.Default
{
    /// <summary>
    /// The XLIFF tab of the file filters.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class XliffFiltersView : UserControl
    {
        [Import]
        public ProtectionSettingsViewModel ViewModel { set => DataContext = value; }

        public XliffFiltersView()
        {
            InitializeComponent();
        }
    }
}
