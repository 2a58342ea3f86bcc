using Sdl.TranslationStudioAutomation.IntegrationApi;
using Sdl.TranslationStudioAutomation.IntegrationApi.Presentation;
using Sdl.TranslationStudioAutomation.IntegrationApi.Presentation.DefaultLocations;
using Soltenor.Plugin.Ribbon.Actions.Default;
using Soltenor.Plugin.Rules;

namespace Soltenor.Plugin.ContextMenus
{
    /// <summary>
    /// Registers the command on the projects context menu; Name and Icon are resource keys, and the
    /// action runs under the ProjectsController view.
    /// </summary>
    [Sdl.Desktop.IntegrationApi.Extensions.ActionAttribute("RunProjectContextMenu",
        typeof(ProjectsController),
        Icon = "Soltenor_Icon",
        Name = "RunActionTitle")]
    [Sdl.Desktop.IntegrationApi.Extensions.ActionLayoutAttribute(typeof(TranslationStudioDefaultContextMenus.ProjectsContextMenuLocation), 0,
        Sdl.Desktop.IntegrationApi.Extensions.DisplayType.Default, "", false)]
    public class ProjectContextMenu : BaseAction
    {
        /// <summary>
        /// Sends the whole project's files with the default profile and leaves the checker open
        /// without starting the check.
        /// </summary>
        public ProjectContextMenu()
            : base(new CheckingRule(StartCheckRules.WithoutStart, ProfileRules.Default, FilesRules.Project))
        {
        }
    }
}
