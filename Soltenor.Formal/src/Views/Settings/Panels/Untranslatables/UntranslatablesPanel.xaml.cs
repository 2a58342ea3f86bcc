/*
 * Code-behind for a XAML user control whose constructor only loads its markup.
 */
using System.Windows.Controls;

namespace Soltenor.Formal.Views.Settings.Panels.Untranslatables
{
    public partial class UntranslatablesPanel : UserControl
    {
        public UntranslatablesPanel()
        {
            InitializeComponent();
        }
    }
}
