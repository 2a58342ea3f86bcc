/*
 * Wraps Windows API Code Pack common file dialogs behind the IFileDialog interface. The base class
 * holds the dialog, shows it with or without an owner window, and raises FileOk only when the
 * result is Ok. It also resolves the chosen path. Subclasses differ in FileNames: the open wrapper
 * returns every selection, while both save wrappers throw NotSupportedException. The report
 * wrapper also reads a checkbox option from the dialog.
 */
using System;
using System.Linq;
using Soltenor.Presentation.CustomControls;
using System.Windows;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.WindowsAPICodePack.Dialogs.Controls;
using Microsoft.WindowsAPICodePack.Shell;

namespace Soltenor.Presentation.CustomControls
{
    public abstract class FileCommonDialogWrapper : IFileDialog
    {
        /// <summary>
        /// Starts as an empty delegate so Invoke needs no null check; handlers run before
        /// ShowDialog returns true.
        /// </summary>
        public EventHandler FileOk = delegate { };

        protected FileCommonDialogWrapper(CommonFileDialog dialog)
        {
            _dialog = dialog;
        }

        /// <summary>
        /// Gets an object that represents a user-selected file.
        /// </summary>
        public string FileName
        {
            get
            {
                try
                {
                    // Prefers the file-system path of the selected shell object; if that lookup
                    // throws, the catch falls back to the dialog's own FileName.
                    return _dialog.FileAsShellObject.GetDisplayName(DisplayNameType.FileSystemPath);
                }
                catch
                {
                    return _dialog.FileName;
                }
            }
        }

        public abstract string[] FileNames { get; }

        public bool ShowDialog()
        {
            var result = (_dialog.ShowDialog() == CommonFileDialogResult.Ok);
            if (result) { FileOk.Invoke(this, EventArgs.Empty); }
            return result;
        }

        public bool ShowDialog(Window owner)
        {
            var result = (_dialog.ShowDialog(owner) == CommonFileDialogResult.Ok);
            if (result) { FileOk.Invoke(this, EventArgs.Empty); }
            return result;
        }

        protected readonly CommonFileDialog _dialog;
    }

    public class FileCommonOpenDialogWrapper : FileCommonDialogWrapper
    {
        public FileCommonOpenDialogWrapper(CommonOpenFileDialog dialog) : base(dialog)
        {
        }

        public override string[] FileNames => ((CommonOpenFileDialog)_dialog).FileNames.ToArray();
    }

    public class FileCommonSaveDialogWrapper : FileCommonDialogWrapper
    {
        public FileCommonSaveDialogWrapper(CommonSaveFileDialog dialog) : base(dialog)
        {
        }

        public override string[] FileNames => throw new NotSupportedException();
    }

    public class SaveReportDialogWrapper : FileCommonDialogWrapper, ISaveReportFileDialog
    {
        public SaveReportDialogWrapper(CommonSaveFileDialog dialog) : base(dialog)
        {
        }

        public override string[] FileNames => throw new NotSupportedException();

        public bool IncludeIgnoredErrors
        {
            get
            {
                // Only the dialog's first control is checked; if there is none, or it is not a
                // checkbox, the result is false. A null IsChecked also yields false.
                var checkBox = _dialog.Controls.FirstOrDefault() as CommonFileDialogCheckBox;
                return checkBox?.IsChecked == true;
            }
        }
    }

    public interface ISaveReportFileDialog : IFileDialog
    {
        bool IncludeIgnoredErrors { get; }
    }
}
