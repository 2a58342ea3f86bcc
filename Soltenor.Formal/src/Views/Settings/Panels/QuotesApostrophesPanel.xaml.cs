/*
 * Code-behind for a XAML user control whose constructor only loads its markup.
 */
using System.Windows.Controls;

namespace Soltenor.Formal.Views.Settings.Panels
{
    public partial class QuotesApostrophesPanel : UserControl
    {
        public QuotesApostrophesPanel()
        {
            InitializeComponent();
        }
    }
}
