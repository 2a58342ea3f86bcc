/*
 * Identifies each kind of file or folder dialog; IPathsSettings.DialogDirectories uses it as the
 * key for stored directories.
 */
namespace Soltenor.Presentation.Domain
{
    public enum DialogType
    {
        OpenWordForms,
        ImportWordForms,
        SaveReport,
        ImportedGlossary,
        ExportedGlossary,
        ExportedText,
        ImportedText,
        ExportProfile,
        ImportProfile,
        Project,
        ImportCustomCheck,
        ExportCustomCheck,
        AddFile,
        AddFolder,
        SelectReportFolder
    }
}
