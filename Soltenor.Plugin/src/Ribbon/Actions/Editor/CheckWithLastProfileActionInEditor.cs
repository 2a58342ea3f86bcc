/*
 * Places a button at slot 1 of the Editor Review group that checks the open documents' files with
 * the most recent profile, start flag true. It is hidden while no recent profile exists, and
 * LastProfileAction supplies its caption.
 */
using System.Windows.Forms;
using Sdl.Desktop.IntegrationApi.Extensions;
using Soltenor.Plugin.Ribbon.Actions.Default;
using Soltenor.Plugin.Ribbon.TabRibbons;
using Soltenor.Plugin.Rules;

namespace Soltenor.Plugin.Ribbon.Actions.Editor
{
    [Action("LastProfileInEditor",
        Icon = "Profile_Icon",
        Description = "CheckWithLastRecentProfile")]
    [ActionLayout(typeof(SoltenorEditorRibbonGroup), 1, DisplayType.Default,
        "", false, DisplayType = DisplayType.Normal)]
    public class CheckWithLastProfileActionInEditor : LastProfileAction
    {
        public CheckWithLastProfileActionInEditor() : 
            base(new CheckingRule(StartCheckRules.ShouldStart, ProfileRules.Last, FilesRules.Editor))
        {
        }
    }
}
