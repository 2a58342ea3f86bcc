/*
 * Code-behind of the DOC filters tab; each import gets a new instance, bound through DataContext
 * to the imported protection settings view model.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Soltenor.Presentation.Protection;

namespace Soltenor.Data.Formats.Doc.Protection
{
    /// <summary>
    /// The DOC tab of the file filters.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class DocFiltersView : UserControl
    {
        [Import]
        public ProtectionSettingsViewModel ViewModel { set => DataContext = value; }

        public DocFiltersView()
        {
            InitializeComponent();
        }
    }
}
