/*
 * Code-behind for a XAML user control whose constructor only loads its markup.
 */
using System.Windows.Controls;

namespace Soltenor.Formal.Views.Settings.Panels.LetterCase
{
    public partial class LetterCasePanel : UserControl
    {
        public LetterCasePanel()
        {
            InitializeComponent();
        }
    }
}
