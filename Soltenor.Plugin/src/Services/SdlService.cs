/*
 * Turns the host's editor and files controllers into local paths for the checker. Every public
 * query saves and closes each open editor document. The project and selection queries do so before
 * reading, while the editor query reads its paths first, because they come from those same
 * documents.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sdl.ProjectAutomation.Core;
using Sdl.TranslationStudioAutomation.IntegrationApi;

namespace Soltenor.Plugin.Services
{
    public class SdlService : ISdlService
    {
        private readonly EditorController _editorController;
        private readonly FilesController _filesController;

        public SdlService(EditorController editorController, FilesController filesController)
        {
            _editorController = editorController;
            _filesController = filesController;
        }

        public IEnumerable<string> GetProjectFiles()
        {
            SaveDocuments();

            if (_filesController.CurrentProject == null)
            {
                return Enumerable.Empty<string>();
            }

            var projectFolder = _filesController.CurrentProject.GetProjectInfo().LocalProjectFolder;

            // Returns one path per target language. For example, folder C:\Proj with targets de-DE
            // and fr-FR gives C:\Proj\de-DE and C:\Proj\fr-FR.
            return _filesController.CurrentProject.GetProjectInfo().TargetLanguages
                .Select(x => Path.Combine(projectFolder, x.CultureInfo.Name));
        }

        public IEnumerable<string> GetSelectedFiles()
        {
            SaveDocuments();

            if(_filesController.SelectedFiles == null)
            {
                return Enumerable.Empty<string>();
            }

            return _filesController.SelectedFiles.Select(x => x.LocalFilePath);
        }

        public IEnumerable<string> GetEditorFiles()
        {
            // ToList fixes the paths now, before SaveDocuments closes the documents they come
            // from.
            var editorFiles = _editorController.GetDocuments()
                .SelectMany(x => x.Files.Select(f => f.LocalFilePath)).ToList();

            SaveDocuments();

            return editorFiles;
        }

        private void SaveDocuments()
        {
            // The documents are copied to a list so that closing them doesn't alter the sequence
            // being walked; each one is saved before it is closed.
            foreach (var document in _editorController.GetDocuments().ToList())
            {
                _editorController.Save(document);
                _editorController.Close(document);
            }
        }
    }
}
