/*
 * Adapts any Microsoft.Win32 FileDialog to IFileDialog, exposing its selected paths and raising
 * its own FileOk only after the user accepts.
 */
using System;
using Microsoft.Win32;

namespace Soltenor.Presentation.CustomControls
{
    public class FileDialogWrapper : IFileDialog
    {
        private readonly FileDialog _dialog;

        /// <summary>
        /// A public field that starts as a no-op delegate, so ShowDialog can invoke it without a
        /// null check.
        /// </summary>
        public EventHandler FileOk = (a, b) => { };

        public FileDialogWrapper(FileDialog dialog)
        {
            _dialog = dialog;
        }

        public string FileName
        {
            get { return _dialog.FileName; }
        }

        public string[] FileNames
        {
            get { return _dialog.FileNames; }
        }

        public bool ShowDialog()
        {
            // A null dialog result counts as cancelled.
            var result = _dialog.ShowDialog().GetValueOrDefault();
            if (result)
            {
                FileOk(this, EventArgs.Empty);
            }

            return result;
        }

        public bool ShowDialog(System.Windows.Window owner)
        {
            var result = _dialog.ShowDialog(owner).GetValueOrDefault();
            if (result)
            {
                FileOk(this, EventArgs.Empty);
            }

            return result;
        }
    }
}
