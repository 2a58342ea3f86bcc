/*
 * Wraps a native folder browser behind the IFileDialog interface, so folder picking can be used
 * where a file dialog is expected. The starting path is set at construction. FileName and
 * FileNames report the selected folder, and FileOk fires only when the user confirms.
 */
using System;
using Soltenor.NativeDialogs;
using Soltenor.Resources.Presentation;
using Soltenor.Utilities.Extensions;

namespace Soltenor.Presentation.CustomControls
{
    public class OpenFolderDialog : IFileDialog
    {
        private readonly FolderBrowserDialog _dialog;

        public event EventHandler FileOk = (s, e) => { };

        public OpenFolderDialog(string defaultPath)
        {
            _dialog = new FolderBrowserDialog
            {
                Title = UserMessages.SelectFolderDialogHeader,
                SelectedPath = defaultPath,
                ShowNewFolderButton = false
            };
        }

        public string FileName
        {
            get { return _dialog.SelectedPath; }
        }

        public string[] FileNames
        {
            // Always returns one element, even when no folder has been chosen.
            get { return new[] { FileName }; }
        }

        public bool ShowDialog()
        {
            // A null dialog result counts as false through the == true comparison, so cancelling
            // or closing the dialog neither raises FileOk nor reports success.
            var result = ((Microsoft.Win32.CommonDialog)_dialog).ShowDialog() == true;
            if (result)
                FileOk.Raise();
            return result;
        }

        public bool ShowDialog(System.Windows.Window owner)
        {
            var result = ((Microsoft.Win32.CommonDialog)_dialog).ShowDialog(owner) == true;
            if (result)
                FileOk.Raise();
            return result;
        }
    }
}
