/*
 * Holds the shared file sources that actions choose from: all project folders, open editor
 * documents, or the current selection.
 */
namespace Soltenor.Plugin.Rules
{
    public static class FilesRules
    {
        public static readonly IFilesRule Project = new AllProjectFilesRule();
        public static readonly IFilesRule Editor = new EditorFilesRule();
        public static readonly IFilesRule Selected = new SelectedFilesRule();
    }
}
