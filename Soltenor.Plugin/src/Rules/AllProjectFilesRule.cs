/*
 * Supplies the current project's paths through a fresh SdlService built over the running
 * application's editor and files controllers. That call saves and closes open documents first and
 * yields one folder per target language, or nothing without a project.
 */
using Sdl.Desktop.IntegrationApi;
using Sdl.TranslationStudioAutomation.IntegrationApi;
using Sdl.TranslationStudioAutomation.IntegrationApi.Internal;
using Soltenor.Plugin.Services;

namespace Soltenor.Plugin.Rules
{
    public class AllProjectFilesRule : IFilesRule
    {
        public System.Collections.Generic.IEnumerable<string> GetFiles()
        {
            var editorController = ApplicationHost<SdlTradosStudioApplication>.Application.GetController<EditorController>();
            var filesController = ApplicationHost<SdlTradosStudioApplication>.Application.GetController<FilesController>();

            var sdlService = new SdlService(editorController, filesController);

            return sdlService.GetProjectFiles();
        }
    }
}
