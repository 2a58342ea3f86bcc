/*
 * Builds the application's open, save and folder dialogs. Each one gets a title, filters from
 * IDialogFiltersService and a start folder from IDialogDirectoryService. Every method creates a
 * new dialog, wraps the Win32 file dialogs in FileDialogWrapper so callers receive an IFileDialog,
 * and subscribes to FileOk. The handler saves the selected folder under the same DialogType that
 * supplied the start folder. Some methods share a slot: the open and save word-forms dialogs both
 * use OpenWordForms, and the open and save project dialogs both use Project, so saving in one
 * changes where the other starts.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Microsoft.Win32;
using Soltenor.Presentation.Domain;
using Soltenor.Presentation.Extensions;
using Soltenor.Presentation.UI.Services.Interfaces;
using Soltenor.Presentation.CustomControls;
using Soltenor.Resources.Presentation;
using Soltenor.Presentation.Resources;
using Main = Soltenor.Presentation.Resources.Main;

namespace Soltenor.Presentation.UI.Services.Implementations
{
    [Export(typeof(IDialogService))]
    internal class DialogService : IDialogService
    {
        private readonly IDialogDirectoryService _dialogDirectoryService;
        private readonly IDialogFiltersService _dialogFiltersService;

        [ImportingConstructor]
        public DialogService(IDialogDirectoryService dialogDirectoryService, IDialogFiltersService dialogFiltersService)
        {
            _dialogDirectoryService = dialogDirectoryService;
            _dialogFiltersService = dialogFiltersService;
        }

        public IFileDialog GetOpenWordFormsDialog()
        {
            // CheckFileExists means the user cannot confirm a file name that does not exist, and
            // Multiselect false limits the choice to one file.
            var dialog =
                new OpenFileDialog
                {
                    Multiselect = false,
                    CheckFileExists = true,
                    Title = Main.FileDialogOpenTitle,
                    InitialDirectory = _dialogDirectoryService.GetDirectory(DialogType.OpenWordForms),
                    Filter = BuildFilter(_dialogFiltersService.GetOpenWordFormsFilter())
                };
            // The handler reads the selected directory from the wrapper when FileOk is raised, not
            // when the dialog is built.
            var fileDialog = new FileDialogWrapper(dialog);
            fileDialog.FileOk += (o, e) => _dialogDirectoryService.SaveDirectory(DialogType.OpenWordForms,
                fileDialog.GetSelectedDirectory());
            return fileDialog;
        }

        public IFileDialog GetSaveWordFormsDialog(string defaultFileName, string initialDirectory)
        {
            const string format = "vforms";
            var dialog =
                new SaveFileDialog
                {
                    Title = Main.FileDialogSaveFileTitle,
                    DefaultExt = format,
                    AddExtension = true,
                    FileName = defaultFileName,
                    InitialDirectory = string.IsNullOrEmpty(initialDirectory) ? _dialogDirectoryService.GetDirectory(DialogType.OpenWordForms) : initialDirectory,
                    Filter = BuildFilter(_dialogFiltersService.GetOpenWordFormsFilter())
                };
            var fileDialog = new FileDialogWrapper(dialog);
            fileDialog.FileOk += (o, e) => _dialogDirectoryService.SaveDirectory(DialogType.OpenWordForms,
                fileDialog.GetSelectedDirectory());
            return fileDialog;
        }

        public IFileDialog GetImportWordFormDialog()
        {
            var dialog =
                new OpenFileDialog
                {
                    CheckFileExists = true,
                    DefaultExt = "xls",
                    Multiselect = false,
                    Title = Main.FileDialogImportFileTitle,
                    InitialDirectory = _dialogDirectoryService.GetDirectory(DialogType.ImportWordForms),
                    Filter = BuildFilter(_dialogFiltersService.GetImportWordFormsFilters())
                };
            var fileDialog = new FileDialogWrapper(dialog);
            fileDialog.FileOk += (o, e) => _dialogDirectoryService.SaveDirectory(DialogType.ImportWordForms,
                fileDialog.GetSelectedDirectory());
            return fileDialog;
        }

        public IOpenFileGlossaryDialog GetImportedFileGlossaryDialog()
        {
            // OpenImportedFileGlossaryDialog is used directly, not through FileDialogWrapper, and
            // only its start folder is set here.
            var dialog = new OpenImportedFileGlossaryDialog
            {
                InitialDirectory = _dialogDirectoryService.GetDirectory(DialogType.ImportedGlossary)
            };
            // This handler reads the selected directory from the dialog itself, because no wrapper
            // exists here.
            dialog.FileOk +=
                (o,
                    e) =>
                    _dialogDirectoryService.SaveDirectory(DialogType.ImportedGlossary, dialog.GetSelectedDirectory());
            return dialog;
        }

        public IFileDialog GetExportedFileGlossaryDialog(string defaultFileName)
        {
            var dialog =
                new SaveFileDialog
                {
                    Title = Main.FileDialogExportFileTitle,
                    DefaultExt = "xls",
                    FileName = defaultFileName,
                    InitialDirectory = _dialogDirectoryService.GetDirectory(DialogType.ExportedGlossary),
                    Filter = BuildFilter(_dialogFiltersService.GetExportGlossaryFilters())
                };
            var fileDialog = new FileDialogWrapper(dialog);
            fileDialog.FileOk += (o, e) => _dialogDirectoryService.SaveDirectory(DialogType.ExportedGlossary,
                fileDialog.GetSelectedDirectory());
            return fileDialog;
        }

        public IFileDialog GetSaveReportFileDialog(string defaultFileName)
        {
            var dialog =
                new SaveFileDialog
                {
                    Title = UserMessages.ExcelExportSaveDialogTitle,
                    DefaultExt = "xls",
                    FileName = defaultFileName,
                    InitialDirectory = _dialogDirectoryService.GetDirectory(DialogType.SaveReport),
                    Filter = BuildFilter(_dialogFiltersService.GetSaveReportFilters())
                };
            var fileDialog = new FileDialogWrapper(dialog);
            fileDialog.FileOk += (o, e) => _dialogDirectoryService.SaveDirectory(DialogType.SaveReport,
                fileDialog.GetSelectedDirectory());
            return fileDialog;
        }

        public IFileDialog GetExportTextDialog(string defaultFileName)
        {
            var dialog =
                new SaveFileDialog
                {
                    Title = Main.FileDialogExportFileTitle,
                    DefaultExt = "txt",
                    AddExtension = true,
                    FileName = defaultFileName,
                    InitialDirectory = _dialogDirectoryService.GetDirectory(DialogType.ExportedText),
                    Filter = BuildFilter(_dialogFiltersService.GetUntranslatablesFilters())
                };
            var fileDialog = new FileDialogWrapper(dialog);
            fileDialog.FileOk += (o, e) => _dialogDirectoryService.SaveDirectory(DialogType.ExportedText,
                fileDialog.GetSelectedDirectory());
            return fileDialog;
        }

        public IFileDialog GetImportTextDialog()
        {
            var dialog =
                new OpenFileDialog
                {
                    Title = Main.FileDialogImportFileTitle,
                    InitialDirectory = _dialogDirectoryService.GetDirectory(DialogType.ImportedText),
                    Filter = BuildFilter(_dialogFiltersService.GetUntranslatablesFilters())
                };
            var fileDialog = new FileDialogWrapper(dialog);
            fileDialog.FileOk += (o, e) => _dialogDirectoryService.SaveDirectory(DialogType.ImportedText,
                fileDialog.GetSelectedDirectory());
            return fileDialog;
        }

        public IFileDialog GetExportProfileDialog(string defaultFileName)
        {
            var dialog =
                new SaveFileDialog
                {
                    Title = Main.FileDialogSaveFileTitle,
                    DefaultExt = "vprofile",
                    AddExtension = true,
                    FileName = defaultFileName,
                    InitialDirectory = _dialogDirectoryService.GetDirectory(DialogType.ExportProfile),
                    Filter = BuildFilter(_dialogFiltersService.GetProfileFilters())
                };
            var fileDialog = new FileDialogWrapper(dialog);
            fileDialog.FileOk += (o, e) => _dialogDirectoryService.SaveDirectory(DialogType.ExportProfile,
                fileDialog.GetSelectedDirectory());
            return fileDialog;
        }

        public IFileDialog GetImportProfileDialog()
        {
            var dialog =
                new OpenFileDialog
                {
                    CheckFileExists = true,
                    Title = Main.FileDialogLoadFileTitle,
                    InitialDirectory = _dialogDirectoryService.GetDirectory(DialogType.ImportProfile),
                    Filter = BuildFilter(_dialogFiltersService.GetProfileFilters())
                };
            var fileDialog = new FileDialogWrapper(dialog);
            fileDialog.FileOk += (o, e) => _dialogDirectoryService.SaveDirectory(DialogType.ImportProfile,
                fileDialog.GetSelectedDirectory());
            return fileDialog;
        }

        public IFileDialog GetSaveProjectDialog(string defaultFileName)
        {
            const string format = "vproject";
            var dialog =
                new SaveFileDialog
                {
                    Title = Main.FileDialogSaveFileTitle,
                    DefaultExt = format,
                    AddExtension = true,
                    FileName = defaultFileName,
                    InitialDirectory = _dialogDirectoryService.GetDirectory(DialogType.Project),
                    Filter = BuildFilter(_dialogFiltersService.GetProjectsFilters())
                };
            var fileDialog = new FileDialogWrapper(dialog);
            fileDialog.FileOk += (o, e) => _dialogDirectoryService.SaveDirectory(DialogType.Project,
                fileDialog.GetSelectedDirectory());
            return fileDialog;
        }

        public IFileDialog GetOpenProjectDialog()
        {
            const string format = "vproject";
            var dialog =
                new OpenFileDialog
                {
                    Multiselect = false,
                    CheckFileExists = true,
                    Title = Main.FileDialogOpenTitle,
                    DefaultExt = format,
                    InitialDirectory = _dialogDirectoryService.GetDirectory(DialogType.Project),
                    Filter = BuildFilter(_dialogFiltersService.GetProjectsFilters())
                };
            var fileDialog = new FileDialogWrapper(dialog);
            fileDialog.FileOk += (o, e) => _dialogDirectoryService.SaveDirectory(DialogType.Project,
                fileDialog.GetSelectedDirectory());
            return fileDialog;
        }

        public IFileDialog GetImportCustomCheckDialog()
        {
            var dialog = new OpenFileDialog
            {
                Multiselect = false,
                CheckFileExists = true,
                Title = Main.FileDialogImportFileTitle,
                InitialDirectory = _dialogDirectoryService.GetDirectory(DialogType.ImportCustomCheck),
                Filter = BuildFilter(_dialogFiltersService.GetCustomCheckFilters())
            };
            var fileDialog = new FileDialogWrapper(dialog);
            fileDialog.FileOk += (o, e) => _dialogDirectoryService.SaveDirectory(DialogType.ImportCustomCheck,
                fileDialog.GetSelectedDirectory());
            return fileDialog;
        }

        public IFileDialog GetExportCustomCheckDialog(string defaultFileName)
        {
            const string format = "vchecks";
            var dialog = new SaveFileDialog
            {
                Title = Main.FileDialogExportFileTitle,
                DefaultExt = format,
                AddExtension = true,
                FileName = defaultFileName,
                InitialDirectory = _dialogDirectoryService.GetDirectory(DialogType.ExportCustomCheck),
                Filter = Main.FileDialogVeritikaCustomChecksFilter
            };
            var fileDialog = new FileDialogWrapper(dialog);
            fileDialog.FileOk += (o, e) => _dialogDirectoryService.SaveDirectory(DialogType.ExportCustomCheck,
                fileDialog.GetSelectedDirectory());
            return fileDialog;
        }

        public IFileDialog GetAddFileDialog(IEnumerable<string> filters)
        {
            // Multiselect allows several files to be chosen. The filters come from the caller, not
            // from IDialogFiltersService.
            var dialog = new OpenFileDialog
            {
                Multiselect = true,
                CheckFileExists = true,
                Title = UserMessages.SelectFileDialogHeader,
                RestoreDirectory = true,
                InitialDirectory = _dialogDirectoryService.GetDirectory(DialogType.AddFile),
                Filter = BuildFilter(filters)
            };
            var fileDialog = new FileDialogWrapper(dialog);
            fileDialog.FileOk += (o, e) => _dialogDirectoryService.SaveDirectory(DialogType.AddFile,
                fileDialog.GetSelectedDirectory());
            return fileDialog;
        }

        public IFileDialog GetAddFolderDialog(IEnumerable<string> filters)
        {
            var dialog = new OpenFolderDialog(_dialogDirectoryService.GetDirectory(DialogType.AddFolder));
            // The folder dialog's FileName is stored as it is, while the file dialogs store the
            // directory found by GetSelectedDirectory.
            dialog.FileOk += (o, e) => _dialogDirectoryService.SaveDirectory(DialogType.AddFolder,
                dialog.FileName);
            return dialog;
        }

        public IFileDialog GetSelectReportFolderDialog()
        {
            var dialog =
                new OpenFolderDialog(_dialogDirectoryService.GetDirectory(DialogType.SelectReportFolder));
            dialog.FileOk +=
                (o, e) => _dialogDirectoryService.SaveDirectory(DialogType.SelectReportFolder, dialog.FileName);
            return dialog;
        }

        /// <summary>
        /// For example, ["A|*.a", "B|*.b"] becomes "A|*.a|B|*.b", the alternating description and
        /// pattern form a dialog's Filter expects. An empty sequence gives "", which sets no
        /// filters.
        /// </summary>
        private static string BuildFilter(IEnumerable<string> filters)
        {
            return string.Join("|", filters);
        }

    }
}
