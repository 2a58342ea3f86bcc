/*
 * Places a button at slot 1 of the Projects group that passes the current project's per-language
 * folders with the most recent profile, start flag true. It is hidden while no recent profile
 * exists, and LastProfileAction supplies its caption.
 */
using System.Windows.Forms;
using Sdl.Desktop.IntegrationApi.Extensions;
using Soltenor.Plugin.Ribbon.Actions.Default;
using Soltenor.Plugin.Ribbon.TabRibbons;
using Soltenor.Plugin.Rules;

namespace Soltenor.Plugin.Ribbon.Actions.Projects
{
    [Action("LastProfileInProjects",
        Icon = "Profile_Icon",
        Description = "CheckWithLastRecentProfile")]
    [ActionLayout(typeof(SoltenorProjectsRibbonGroup), 1, DisplayType.Default, 
        "", false, DisplayType = DisplayType.Normal)]
    public class CheckWithLastProfileActionInProjects : LastProfileAction
    {
        public CheckWithLastProfileActionInProjects() :
            base(new CheckingRule(StartCheckRules.ShouldStart, ProfileRules.Last, FilesRules.Project))
        {
        }
    }
}
