/*
 * Lets WPF code open the Windows Forms folder browser through the Microsoft.Win32.CommonDialog
 * pattern. The caller sets Title, SelectedPath and ShowNewFolderButton, calls ShowDialog, and
 * reads SelectedPath after a true result. RunDialog copies the properties into the forms dialog,
 * shows it owned by the passed window handle, and copies the chosen path back only on OK.
 */
using System;
using System.Windows.Forms;

namespace Soltenor.NativeDialogs
{
    /// <summary>
    /// A folder picker shown as a WPF common dialog, over the Windows Forms folder browser.
    /// </summary>
    public class FolderBrowserDialog : Microsoft.Win32.CommonDialog
    {
        public string Title { get; set; }

        public string SelectedPath { get; set; }

        public bool ShowNewFolderButton { get; set; }

        public override void Reset()
        {
            Title = null;
            SelectedPath = null;
            ShowNewFolderButton = true;
        }

        protected override bool RunDialog(IntPtr hwndOwner)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog
                   {
                       Description = Title,
                       SelectedPath = SelectedPath ?? string.Empty,
                       ShowNewFolderButton = ShowNewFolderButton
                   })
            {
                if (dialog.ShowDialog(new Win32Window(hwndOwner)) != DialogResult.OK)
                    return false;
                SelectedPath = dialog.SelectedPath;
                return true;
            }
        }

        /// <summary>
        /// Wraps the raw owner handle in IWin32Window, the owner type that the forms ShowDialog
        /// accepts.
        /// </summary>
        private sealed class Win32Window : IWin32Window
        {
            public Win32Window(IntPtr handle) => Handle = handle;

            public IntPtr Handle { get; }
        }
    }
}
