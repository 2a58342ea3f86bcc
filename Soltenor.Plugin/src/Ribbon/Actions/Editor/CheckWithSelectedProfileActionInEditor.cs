/*
 * Places a button at slot 3 of the Editor Review group. It first asks for a .vprofile file and
 * records it as the most recent profile, then saves and closes the open documents and passes their
 * files with it, start flag true.
 */
using System.Windows.Forms;
using Sdl.Desktop.IntegrationApi.Extensions;
using Soltenor.Plugin.Ribbon.Actions.Default;
using Soltenor.Plugin.Ribbon.TabRibbons;
using Soltenor.Plugin.Rules;

namespace Soltenor.Plugin.Ribbon.Actions.Editor
{
    [Action("BrowseProfileInEditor",
        Icon = "Soltenor_Icon",
        Name = "CheckWithSelectedProfileTitle",
        Description = "CheckWithSelectedProfileDescription")]
    [ActionLayout(typeof(SoltenorEditorRibbonGroup), 3, DisplayType.Default,
        "", false, DisplayType = DisplayType.Normal)]
    public class CheckWithSelectedProfileActionInEditor : BaseAction
    {
        public CheckWithSelectedProfileActionInEditor() :
            base(new CheckingRule(StartCheckRules.ShouldStart, ProfileRules.Selected, FilesRules.Editor))
        {
        }
    }
}
