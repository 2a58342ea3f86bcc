/*
 * Places a button at slot 3 of the Projects group. It first asks for a .vprofile file and records
 * it as most recent, then passes the current project's per-language folders with it, start flag
 * true.
 */
using System.Windows.Forms;
using Sdl.Desktop.IntegrationApi.Extensions;
using Soltenor.Plugin.Ribbon.Actions.Default;
using Soltenor.Plugin.Ribbon.TabRibbons;
using Soltenor.Plugin.Rules;

namespace Soltenor.Plugin.Ribbon.Actions.Projects
{
    [Action("BrowseProfileInProjects",
        Icon = "Soltenor_Icon",
        Name = "CheckWithSelectedProfileTitle",
        Description = "CheckWithSelectedProfileDescription")]
    [ActionLayout(typeof(SoltenorProjectsRibbonGroup), 3, DisplayType.Default,
        "", false, DisplayType = DisplayType.Normal)]
    public class CheckWithSelectedProfileActionInProjects : BaseAction
    {
        public CheckWithSelectedProfileActionInProjects() :
            base(new CheckingRule(StartCheckRules.ShouldStart, ProfileRules.Selected, FilesRules.Project))
        {
        }
    }
}
