// Stand-in for Trados Studio's Sdl.TranslationStudioAutomation.IntegrationApi: the application, its views
// (editor, files, projects) and the default ribbon tabs and context menus. The views hold what a caller sets
// (open documents, the current project, the selected files), the way a user would have left Studio.
using System.Collections.Generic;
using Sdl.Desktop.IntegrationApi;
using Sdl.ProjectAutomation.Core;
using Sdl.ProjectAutomation.FileBased;

namespace Sdl.TranslationStudioAutomation.IntegrationApi
{
    /// <summary>A document open in the editor, made of one or more project files.</summary>
    public class Document
    {
        public Document(params ProjectFile[] files) { Files = files; }

        public IEnumerable<ProjectFile> Files { get; }
    }

    /// <summary>The editor view: the open documents.</summary>
    public class EditorController : AbstractController
    {
        private readonly List<Document> _documents = new List<Document>();

        public void Open(Document document) => _documents.Add(document);

        public IEnumerable<Document> GetDocuments() => _documents;

        /// <summary>The stand-in edits nothing, so the files on disk are already what the document holds.</summary>
        public void Save(Document document) { }

        public void Close(Document document) => _documents.Remove(document);
    }

    /// <summary>The files view: the current project and the files selected in it.</summary>
    public class FilesController : AbstractController
    {
        public FileBasedProject CurrentProject { get; set; }
        public IEnumerable<ProjectFile> SelectedFiles { get; set; }
    }

    /// <summary>The projects view.</summary>
    public class ProjectsController : AbstractController { }
}

namespace Sdl.TranslationStudioAutomation.IntegrationApi.Internal
{
    public class SdlTradosStudioApplication : AbstractApplication { }
}

namespace Sdl.TranslationStudioAutomation.IntegrationApi.Presentation.DefaultLocations
{
    public static class TranslationStudioDefaultRibbonTabs
    {
        public class HomeRibbonTabLocation { }
        public class EditorReviewRibbonTabLocation { }
    }

    public static class TranslationStudioDefaultContextMenus
    {
        public class FilesContextMenuLocation { }
        public class ProjectsContextMenuLocation { }
    }
}
