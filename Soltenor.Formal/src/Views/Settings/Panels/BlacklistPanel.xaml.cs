/*
 * Code-behind for a XAML user control whose constructor only loads its markup.
 */
using System.Windows.Controls;

namespace Soltenor.Formal.Views.Settings.Panels
{
    public partial class BlacklistPanel : UserControl
    {
        public BlacklistPanel()
        {
            InitializeComponent();
        }
    }
}
