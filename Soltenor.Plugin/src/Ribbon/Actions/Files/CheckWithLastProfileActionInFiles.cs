/*
 * Places a button at slot 1 of the Files group that passes the selected files with the most recent
 * profile, start flag true. It is hidden while no recent profile exists, and LastProfileAction
 * supplies its caption.
 */
using System.Windows.Forms;
using Sdl.Desktop.IntegrationApi.Extensions;
using Soltenor.Plugin.Ribbon.Actions.Default;
using Soltenor.Plugin.Ribbon.TabRibbons;
using Soltenor.Plugin.Rules;

namespace Soltenor.Plugin.Ribbon.Actions.Files
{
    [Action("LastProfileInFiles",
        Icon = "Profile_Icon",
        Description = "CheckWithLastRecentProfile")]
    [ActionLayout(typeof(SoltenorFilesRibbonGroup), 1, DisplayType.Default,
        "", false, DisplayType = DisplayType.Normal)]
    public class CheckWithLastProfileActionInFiles : LastProfileAction
    {
        public CheckWithLastProfileActionInFiles() : 
            base(new CheckingRule(StartCheckRules.ShouldStart, ProfileRules.Last, FilesRules.Selected))
        {
        }
    }
}
