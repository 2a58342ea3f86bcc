/*
 * Code-behind for the pending-changes tab. Its view model comes in through a MEF import and is
 * kept as the DataContext, and a row double-click runs the view model's show-file command.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using Soltenor.Presentation.PrismExtensions.DynamicTabs;

namespace Soltenor.Presentation.Report.PendingChanges
{
    [Export]
    public partial class PendingChangesView : UserControl, IBaseTabView
    {
        public PendingChangesView()
        {
            InitializeComponent();
        }

        public bool IsViewVisible
        {
            get { return ViewModel.IsVisible; }
        }

        public void Cleanup()
        {
            DataContext = null;
        }

        [Import(typeof(PendingChangesTabViewModel))]
        public PendingChangesTabViewModel ViewModel
        {
            get { return (PendingChangesTabViewModel) DataContext; }
            set { DataContext = value; }
        }

        private void OnRowDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only the left button acts, and the command gets no parameter.
            if (e.ChangedButton == MouseButton.Left)
                ViewModel.ShowFileCommand.Execute(null);
        }
    }
}
