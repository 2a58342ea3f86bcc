/*
 * Code-behind for a WPF user control; its constructor only loads the control's XAML-defined
 * content.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;

namespace Soltenor.Presentation.Files.Views
{
    public partial class FileTabHeader : UserControl
    {
        public FileTabHeader()
        {
            InitializeComponent();
        }
    }
}
