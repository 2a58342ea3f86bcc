/*
 * A MEF-exported WPF view whose imported view model becomes its DataContext, so XAML bindings
 * resolve against it; IBaseTabView members report constant visibility and do nothing on cleanup.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Soltenor.Presentation.Files.ViewModels;
using Soltenor.Presentation.PrismExtensions.DynamicTabs;

namespace Soltenor.Presentation.Files.Views
{
    [Export]
    public partial class FilesView : UserControl, IBaseTabView
    {
        public FilesView()
        {
            InitializeComponent();
        }

        [Import]
        public FilesTabViewModel ViewModel
        {
            // The cast throws if DataContext holds anything other than a FilesTabViewModel.
            get { return (FilesTabViewModel)DataContext; }
            set { DataContext = value; }
        }

        public bool IsViewVisible { get { return true; } }

        public void Cleanup()
        {
        }
    }
}
