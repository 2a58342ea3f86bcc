/*
 * Decorates a glossary dialog obtained from the factory, forwarding every property, both
 * ShowDialog overloads and GetSelectedDirectory to it. The inner dialog's FileOk is re-raised as
 * this object's own event, so subscribers attach here rather than to the inner instance.
 */
using System.ComponentModel;
using System.Windows;
using Soltenor.Utilities.Extensions;

namespace Soltenor.Presentation.CustomControls
{
    public class OpenImportedFileGlossaryDialog : IOpenFileGlossaryDialog, IFileDialog
    {
        private readonly IOpenFileGlossaryDialog _dialog;

        public string FileName
        {
            get { return _dialog.FileName; }
        }

        public string[] FileNames
        {
            get { return _dialog.FileNames; }
        }

        public bool IgnoreTheFirstRow
        {
            get { return _dialog.IgnoreTheFirstRow; }
        }

        public string InitialDirectory
        {
            get { return _dialog.InitialDirectory; }
            set { _dialog.InitialDirectory = value; }
        }

        public event CancelEventHandler FileOk;

        public OpenImportedFileGlossaryDialog()
        {
            _dialog = OpenFileGlossaryDialogFactory.Create();
            // Subscribed once in the constructor; the inner sender and arguments are dropped and
            // FileOk is raised anew.
            _dialog.FileOk += (o, e) => { FileOk.Raise(); };
        }

        public bool ShowDialog()
        {
            // Calls through the IFileDialog interface of the inner instance.
            return ((IFileDialog)_dialog).ShowDialog();
        }

        public bool ShowDialog(Window owner)
        {
            return ((IFileDialog)_dialog).ShowDialog(owner);
        }

        public string GetSelectedDirectory()
        {
            return _dialog.GetSelectedDirectory();
        }
    }
}
