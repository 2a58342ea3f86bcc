/*
 * Places a small button at slot 4 of the Editor Review group. It saves and closes the open
 * documents and passes their files on with a null profile and the start flag false.
 */
using System.Windows.Forms;
using Sdl.Desktop.IntegrationApi.Extensions;
using Soltenor.Plugin.Ribbon.Actions.Default;
using Soltenor.Plugin.Ribbon.TabRibbons;
using Soltenor.Plugin.Rules;

namespace Soltenor.Plugin.Ribbon.Actions.Editor
{
    [Action("RunSoltenorInEditor",
        Icon = "Soltenor_Icon",
        Name = "RunActionTitle",
        Description = "RunActionDescription")]
    [ActionLayout(typeof(SoltenorEditorRibbonGroup), 4, DisplayType.Default,
        "", false, DisplayType = DisplayType.Small)]
    public class RunActionInEditor : BaseAction
    {
        public RunActionInEditor() :
            base(new CheckingRule(StartCheckRules.WithoutStart, ProfileRules.Default, FilesRules.Editor))
        {
        }
    }
}
