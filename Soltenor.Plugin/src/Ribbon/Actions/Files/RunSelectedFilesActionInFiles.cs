/*
 * Places a small button at slot 4 of the Files group. It saves and closes open editor documents
 * and passes the selected files on with a null profile and the start flag false.
 */
using System.Windows.Forms;
using Sdl.Desktop.IntegrationApi.Extensions;
using Soltenor.Plugin.Ribbon.Actions.Default;
using Soltenor.Plugin.Ribbon.TabRibbons;
using Soltenor.Plugin.Rules;

namespace Soltenor.Plugin.Ribbon.Actions.Files
{
    [Action("RunSoltenorInFiles",
        Icon = "Soltenor_Icon",
        Name = "RunActionTitle",
        Description = "RunActionDescription")]
    [ActionLayout(typeof(SoltenorFilesRibbonGroup), 4, DisplayType.Default,
        "", false, DisplayType = DisplayType.Small)]
    public class RunSelectedFilesActionInFiles : BaseAction
    {
        public RunSelectedFilesActionInFiles() :
            base(new CheckingRule(StartCheckRules.WithoutStart, ProfileRules.Default, FilesRules.Selected))
        {
        }
    }
}
