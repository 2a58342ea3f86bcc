/*
 * Code-behind for the settings term list grid. It relays grid events to the view model taken from
 * DataContext: a shown cell editor goes to the add-term command, and files dropped on the view are
 * imported as glossaries.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using System.ComponentModel.Composition;
using Soltenor.Terminology.Domain.Enums;
using Soltenor.Terminology.ViewModels.Settings;

namespace Soltenor.Terminology.Views.Settings
{
    /// <summary>
    /// Interaction logic for TerminologyListView.xaml
    /// </summary>
    public partial class TerminologyListView
    {
        /// <summary>
        /// A DataContext of another type makes this cast throw.
        /// </summary>
        private TerminologyListViewModel ViewModel => (TerminologyListViewModel)DataContext;

        public TerminologyListView()
        {
            InitializeComponent();
        }

        private void ClearList_OnItemClick(object sender, ItemClickEventArgs e)
        {
            // Commits the grid's pending cell edit when the clear-list item is clicked.
            View.CommitEditing(true, false);
        }

        private void View_OnShownEditor(object sender, EditorEventArgs e)
        {
            // The command adds a term only when the editor opens in the new-item row.
            ViewModel.AddNewTermCommand.Execute(e);
        }

        private async void GlossariesFilesDrop(object sender, DragEventArgs e)
        {
            // Ignores drops that carry no file list, such as dragged text.
            if (!e.Data.GetDataPresent(DataFormats.FileDrop)) return;
            var f = (string[])e.Data.GetData(DataFormats.FileDrop);
            // Every dropped path goes to one import call in Universal mode.
            await ViewModel.ImportTermsAsync(f, ImportGlossaryMode.Universal, false);
        }
    }
}
