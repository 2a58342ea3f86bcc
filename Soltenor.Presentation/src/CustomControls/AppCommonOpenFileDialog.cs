/*
 * Wraps the WPF open-file dialog for importing glossary files. The constructor builds a
 * multi-select dialog whose filter string comes from the injected filters service, and the wrapper
 * exposes the chosen paths, the starting folder and a directory helper. Each ShowDialog overload
 * treats a null result as false and raises FileOk only after the user accepts, so handlers run
 * once the dialog has already closed and cannot change the returned value.
 */
using System.ComponentModel;
using System.Linq;
using Microsoft.Win32;
using Pri.LongPath;
using Soltenor.Presentation.Resources;
using Soltenor.Presentation.UI.Services.Interfaces;
using Soltenor.Utilities.Extensions;

namespace Soltenor.Presentation.CustomControls
{
    public class AppCommonOpenFileDialog : IOpenFileGlossaryDialog, IFileDialog
    {
        private readonly IDialogFiltersService _dialogFiltersService;
        private readonly OpenFileDialog _dialog;

        public event CancelEventHandler FileOk;

        public string FileName
        {
            // Returns null when no file was chosen, because FirstOrDefault is applied to the
            // selection.
            get { return FileNames.FirstOrDefault(); }
        }

        public string[] FileNames
        {
            get { return _dialog.FileNames; }
        }

        public bool IgnoreTheFirstRow
        {
            get { return false; }
        }

        public string InitialDirectory
        {
            get { return _dialog.InitialDirectory; }
            set { _dialog.InitialDirectory = value; }
        }

        public AppCommonOpenFileDialog(IDialogFiltersService dialogFiltersService)
        {
            _dialogFiltersService = dialogFiltersService;
            // The service field must be assigned before this initializer runs, because BuildFilter
            // reads it.
            _dialog = new OpenFileDialog
            {
                Title = Main.FileDialogImportFileTitle,
                DefaultExt = "xls",
                Multiselect = true,
                Filter = BuildFilter()
            };
        }

        private string BuildFilter()
        {
            // Joins the service's entries with '|', the separator the Filter property uses between
            // descriptions and patterns.
            return string.Join("|", _dialogFiltersService.GetImportGlossaryFilters());
        }

        public bool ShowDialog()
        {
            var result = _dialog.ShowDialog().GetValueOrDefault();
            if (result)
            {
                FileOk.Raise();
            }

            return result;
        }

        public bool ShowDialog(System.Windows.Window owner)
        {
            var result = _dialog.ShowDialog(owner).GetValueOrDefault();
            if (result)
            {
                FileOk.Raise();
            }

            return result;
        }

        public string GetSelectedDirectory()
        {
            return Path.GetDirectoryName(FileName);
        }
    }
}
