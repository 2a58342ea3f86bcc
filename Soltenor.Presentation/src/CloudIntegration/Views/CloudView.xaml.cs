/*
 * Code-behind for the cloud file grid that turns check-box toggles in the IsSelected column into
 * view-model notifications. When the check editor is shown, a handler posts each toggle to the
 * grid at once. The committed value raises CellValueChanged, and that handler calls
 * OnFileSelectionChanged on the CloudWindowViewModel held in DataContext.
 */
using System.Windows.Controls;
using Soltenor.Presentation.CloudIntegration.ViewModels;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;

namespace Soltenor.Presentation.CloudIntegration.Views
{
    public partial class CloudView
    {
        public CloudView()
        {
            InitializeComponent();
        }

        private void TableView_OnCellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            if (e.Column.FieldName == "IsSelected")
            {
                var viewModel = this.DataContext as CloudWindowViewModel;
                // Does nothing when DataContext is not a CloudWindowViewModel.
                viewModel?.OnFileSelectionChanged();
            }
        }

        private void TableView_OnShownEditor(object sender, EditorEventArgs e)
        {
            if (e.Column.FieldName == "IsSelected")
            {
                var tableView = sender as TableView;
                if (e.Editor is CheckEdit checkEdit && tableView != null)
                {
                    checkEdit.EditValueChanged += (s, args) =>
                    {
                        // Commit the edit immediately upon toggle
                        tableView.PostEditor();
                    };
                }
            }
        }
    }
}
