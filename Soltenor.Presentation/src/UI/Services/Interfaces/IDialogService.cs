/*
 * Hands out one file dialog per task: word forms, glossaries, reports, text, profiles, projects,
 * custom checks, added files and folders, and report folders. Save-style dialogs take a default
 * file name, and the word-forms save dialog also takes an initial directory.
 */
using System.Collections.Generic;
using Soltenor.Presentation.CustomControls;

namespace Soltenor.Presentation.UI.Services.Interfaces
{
    public interface IDialogService
    {
        IFileDialog GetOpenWordFormsDialog();

        IFileDialog GetSaveWordFormsDialog(string defaultFileName, string initialDirectory);

        IFileDialog GetImportWordFormDialog();

        /// <summary>
        /// The only method returning IOpenFileGlossaryDialog, giving callers its FileOk event,
        /// first-row option and directory members.
        /// </summary>
        IOpenFileGlossaryDialog GetImportedFileGlossaryDialog();

        IFileDialog GetExportedFileGlossaryDialog(string defaultFileName);

        IFileDialog GetSaveReportFileDialog(string defaultFileName);

        IFileDialog GetExportTextDialog(string defaultFileName);

        IFileDialog GetImportTextDialog();

        IFileDialog GetExportProfileDialog(string defaultFileName);

        IFileDialog GetImportProfileDialog();

        IFileDialog GetSaveProjectDialog(string defaultFileName);

        IFileDialog GetOpenProjectDialog();

        IFileDialog GetImportCustomCheckDialog();

        IFileDialog GetExportCustomCheckDialog(string defaultFileName);

        /// <summary>
        /// Filters come from the caller here and in GetAddFolderDialog, unlike every other method.
        /// </summary>
        IFileDialog GetAddFileDialog(IEnumerable<string> filters);

        IFileDialog GetAddFolderDialog(IEnumerable<string> filters);

        IFileDialog GetSelectReportFolderDialog();
    }
}
