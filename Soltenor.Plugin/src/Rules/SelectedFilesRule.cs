/*
 * Supplies the local paths of the files selected in the Files view through an SdlService over the
 * application's controllers. Open editor documents are saved and closed first, and a null
 * selection yields an empty sequence.
 */
using Sdl.Desktop.IntegrationApi;
using Sdl.TranslationStudioAutomation.IntegrationApi;
using Sdl.TranslationStudioAutomation.IntegrationApi.Internal;
using Soltenor.Plugin.Services;

namespace Soltenor.Plugin.Rules
{
    public class SelectedFilesRule : IFilesRule
    {
        public System.Collections.Generic.IEnumerable<string> GetFiles()
        {
            var editorController = ApplicationHost<SdlTradosStudioApplication>.Application.GetController<EditorController>();
            var filesController = ApplicationHost<SdlTradosStudioApplication>.Application.GetController<FilesController>();

            var sdlService = new SdlService(editorController, filesController);

            return sdlService.GetSelectedFiles();
        }
    }
}
