/*
 * Places a button at slot 2 of the Projects group. It saves and closes open editor documents, then
 * passes one folder per target language of the current project with a null profile and the start
 * flag true.
 */
using System.Windows.Forms;
using Sdl.Desktop.IntegrationApi.Extensions;
using Soltenor.Plugin.Ribbon.Actions.Default;
using Soltenor.Plugin.Ribbon.TabRibbons;
using Soltenor.Plugin.Rules;

namespace Soltenor.Plugin.Ribbon.Actions.Projects
{
    [Action("DefaultProfileInProjects",
        Icon = "Profile_Icon",
        Name = "CheckWithDefaultProfileTitle",
        Description = "CheckWithDefaultProfileDescription")]
    [ActionLayout(typeof(SoltenorProjectsRibbonGroup), 2, DisplayType.Default,
        "", false, DisplayType = DisplayType.Normal)]
    public class CheckWithDefaultProfileActionInProjects : BaseAction
    {
        public CheckWithDefaultProfileActionInProjects() :
            base(new CheckingRule(StartCheckRules.ShouldStart, ProfileRules.Default, FilesRules.Project))
        {
        }
    }
}
