/*
 * Supplies the file paths of every document open in the editor through an SdlService built over
 * the application's controllers. The paths are captured before those documents are saved and
 * closed.
 */
using Sdl.Desktop.IntegrationApi;
using Sdl.TranslationStudioAutomation.IntegrationApi;
using Sdl.TranslationStudioAutomation.IntegrationApi.Internal;
using Soltenor.Plugin.Services;

namespace Soltenor.Plugin.Rules
{
    public class EditorFilesRule : IFilesRule
    {
        public System.Collections.Generic.IEnumerable<string> GetFiles()
        {
            var editorController = ApplicationHost<SdlTradosStudioApplication>.Application.GetController<EditorController>();
            var filesController = ApplicationHost<SdlTradosStudioApplication>.Application.GetController<FilesController>();

            var sdlService = new SdlService(editorController, filesController);

            return sdlService.GetEditorFiles();
        }
    }
}
