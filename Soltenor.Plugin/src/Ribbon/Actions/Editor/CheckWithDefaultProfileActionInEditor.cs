/*
 * Places a button at slot 2 of the Editor Review group. It saves and closes the open documents,
 * then passes their files on with the default rule's null profile and the start flag true.
 */
using System.Windows.Forms;
using Sdl.Desktop.IntegrationApi.Extensions;
using Soltenor.Plugin.Ribbon.Actions.Default;
using Soltenor.Plugin.Ribbon.TabRibbons;
using Soltenor.Plugin.Rules;

namespace Soltenor.Plugin.Ribbon.Actions.Editor
{
    [Action("DefaultProfileInEditor",
        Icon = "Profile_Icon",
        Name = "CheckWithDefaultProfileTitle",
        Description = "CheckWithDefaultProfileDescription")]
    [ActionLayout(typeof(SoltenorEditorRibbonGroup), 2, DisplayType.Default,
        "", false, DisplayType = DisplayType.Normal)]
    public class CheckWithDefaultProfileActionInEditor : BaseAction
    {
        public CheckWithDefaultProfileActionInEditor() :
            base(new CheckingRule(StartCheckRules.ShouldStart, ProfileRules.Default, FilesRules.Editor))
        {
        }
    }
}
