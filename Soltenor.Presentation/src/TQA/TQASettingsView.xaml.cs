/*
 * A settings panel whose data context becomes the view model that MEF supplies through the
 * write-only ViewModel import.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Soltenor.Presentation.TQA
{
    [Export]
    public partial class TQASettingsView : UserControl
    {
        [Import]
        public TQASettingsViewModel ViewModel { set => DataContext = value; }
        public TQASettingsView()
        {
            InitializeComponent();
        }
    }
}
