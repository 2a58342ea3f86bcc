/*
 * Code-behind for the files grid: exposes a flag for showing the remove column and passes dropped
 * files to the tab view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using CommonServiceLocator;
using Soltenor.Presentation.Files.ViewModels;
using Soltenor.Utilities.Logs;

namespace Soltenor.Presentation.Files.Views
{
    public partial class FilesGrid
    {
        public FilesTabViewModel ViewModel => (FilesTabViewModel) DataContext;

        /// <summary>
        /// Defaults to true when a host does not set it.
        /// </summary>
        public static readonly DependencyProperty IsRemoveColumnVisibleProperty =
            DependencyProperty.Register("IsRemoveColumnVisible", typeof(bool), typeof(FilesGrid), new PropertyMetadata(true));

        public bool IsRemoveColumnVisible
        {
            get => (bool) GetValue(IsRemoveColumnVisibleProperty);
            set => SetValue(IsRemoveColumnVisibleProperty, value);
        }

        public FilesGrid()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Being async void, any exception here would escape to the dispatcher, so failures while
        /// adding files are logged instead.
        /// </summary>
        private async void ProjectFilesDrop(object sender, DragEventArgs e)
        {
            try
            {
                // Drops that carry no file list are ignored.
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    string[] files = (string[]) e.Data.GetData(DataFormats.FileDrop);
                    await ViewModel.AddFiles(files);
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILogger>().Error(ex);
            }
        }
    }
}
