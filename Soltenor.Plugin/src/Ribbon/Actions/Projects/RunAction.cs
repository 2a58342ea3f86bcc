/*
 * Places a small button at slot 4 of the Projects group. It passes the current project's
 * per-language folders with a null profile and the start flag false, or an empty list when no
 * project is current.
 */
using System.Windows.Forms;
using Sdl.Desktop.IntegrationApi.Extensions;
using Soltenor.Plugin.Ribbon.Actions.Default;
using Soltenor.Plugin.Ribbon.TabRibbons;
using Soltenor.Plugin.Rules;

namespace Soltenor.Plugin.Ribbon.Actions.Projects
{
    [Action("RunSoltenorInProjects",
        Icon = "Soltenor_Icon",
        Name = "RunActionTitle",
        Description = "RunActionDescription")]
    [ActionLayout(typeof(SoltenorProjectsRibbonGroup), 4, DisplayType.Default,
        "", false, DisplayType = DisplayType.Small)]
    public class RunAction : BaseAction
    {
        public RunAction() :
            base(new CheckingRule(StartCheckRules.WithoutStart, ProfileRules.Default, FilesRules.Project))
        {
        }
    }
}
