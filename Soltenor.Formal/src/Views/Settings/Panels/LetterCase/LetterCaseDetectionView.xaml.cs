/*
 * Code-behind for a XAML user control whose constructor only calls InitializeComponent.
 */
using System.Windows.Controls;

namespace Soltenor.Formal.Views.Settings.Panels.LetterCase
{
    public partial class LetterCaseDetectionView : UserControl
    {
        public LetterCaseDetectionView()
        {
            InitializeComponent();
        }
    }
}
