/*
 * Code-behind for a XAML user control whose constructor only calls InitializeComponent.
 */
using System.Windows.Controls;

namespace Soltenor.Formal.Views.Settings.Panels.Untranslatables
{
    public partial class UntranslatablesDetectionView : UserControl
    {
        public UntranslatablesDetectionView()
        {
            InitializeComponent();
        }
    }
}
