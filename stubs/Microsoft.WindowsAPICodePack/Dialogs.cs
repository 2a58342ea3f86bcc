// Stand-in for the Windows API Code Pack's common file dialogs (Microsoft.WindowsAPICodePack.Dialogs, .Dialogs.Controls,
// .Shell): the members the program calls, showing WPF's own open and save file dialogs.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Microsoft.WindowsAPICodePack.Dialogs.Controls;
using Microsoft.WindowsAPICodePack.Shell;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult { None, Ok, Cancel }

    public abstract class CommonFileDialog
    {
        protected string[] _fileNames = new string[0];

        public string Title { get; set; }

        public string InitialDirectory { get; set; }

        public string DefaultFileName { get; set; }

        /// <summary>
        /// Controls added here are never shown in the WPF dialog, so a check box keeps whatever
        /// IsChecked it was given. The Code Pack, by contrast, shows these controls and lets the
        /// user change them.
        /// </summary>
        public Collection<CommonFileDialogControl> Controls { get; } = new Collection<CommonFileDialogControl>();

        public string FileName => _fileNames.FirstOrDefault();

        public ShellObject FileAsShellObject => new ShellObject(FileName);

        protected abstract Microsoft.Win32.FileDialog CreateDialog();

        public CommonFileDialogResult ShowDialog() => Show(null);

        public CommonFileDialogResult ShowDialog(Window owner) => Show(owner);

        private CommonFileDialogResult Show(Window owner)
        {
            var dialog = CreateDialog();
            dialog.Title = Title;
            dialog.InitialDirectory = InitialDirectory;
            dialog.FileName = DefaultFileName;
            var ok = (owner == null ? dialog.ShowDialog() : dialog.ShowDialog(owner)) == true;
            if (ok) _fileNames = dialog.FileNames;
            return ok ? CommonFileDialogResult.Ok : CommonFileDialogResult.Cancel;
        }
    }

    public class CommonOpenFileDialog : CommonFileDialog
    {
        public bool Multiselect { get; set; }

        public IEnumerable<string> FileNames => _fileNames;

        protected override Microsoft.Win32.FileDialog CreateDialog() => new Microsoft.Win32.OpenFileDialog { Multiselect = Multiselect };
    }

    public class CommonSaveFileDialog : CommonFileDialog
    {
        protected override Microsoft.Win32.FileDialog CreateDialog() => new Microsoft.Win32.SaveFileDialog();
    }
}

namespace Microsoft.WindowsAPICodePack.Dialogs.Controls
{
    public abstract class CommonFileDialogControl
    {
        public string Text { get; set; }
    }

    public class CommonFileDialogCheckBox : CommonFileDialogControl
    {
        public bool IsChecked { get; set; }
    }
}

namespace Microsoft.WindowsAPICodePack.Shell
{
    public enum DisplayNameType { Default, FileSystemPath }

    public class ShellObject
    {
        private readonly string _path;

        public ShellObject(string path) { _path = path; }

        public string GetDisplayName(DisplayNameType type) =>
            type == DisplayNameType.FileSystemPath ? System.IO.Path.GetFullPath(_path) : System.IO.Path.GetFileName(_path);
    }
}
