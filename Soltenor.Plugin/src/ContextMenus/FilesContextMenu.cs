/*
 * Adds an entry at slot 0 of the Files view's right-click menu. It passes the selected files on
 * with the default rule's null profile and the start flag false, the same rules as the small Files
 * ribbon run button.
 */
using Sdl.Desktop.IntegrationApi.Extensions;
using Sdl.TranslationStudioAutomation.IntegrationApi.Presentation.DefaultLocations;
using Soltenor.Plugin.Ribbon.Actions.Default;
using Soltenor.Plugin.Rules;
using FilesController = Sdl.TranslationStudioAutomation.IntegrationApi.FilesController;

namespace Soltenor.Plugin.ContextMenus
{
    [Action("RunSelectedFilesContextMenu", typeof(FilesController),
        Icon = "Soltenor_Icon",
        Name = "RunActionTitle")]
    [ActionLayout(typeof(TranslationStudioDefaultContextMenus.FilesContextMenuLocation), 0, DisplayType.Default, "", false)]
    public class FilesContextMenu : BaseAction
    {
        public FilesContextMenu() :
            base(new CheckingRule(StartCheckRules.WithoutStart, ProfileRules.Default, FilesRules.Selected))
        {
        }
    }
}
