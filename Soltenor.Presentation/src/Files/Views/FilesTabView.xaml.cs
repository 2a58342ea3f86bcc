/*
 * Hosts the files tab; its view model is injected through a set-only property that becomes the
 * DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Soltenor.Presentation.Files.ViewModels;

namespace Soltenor.Presentation.Files.Views
{
    [Export]
    public partial class FilesTabView : UserControl
    {
        [Import]
        public FilesTabViewModel ViewModel { set => DataContext = value; }

        internal FilesTabView()
        {
            InitializeComponent();
        }
    }
}
