/*
 * Places a button at slot 3 of the Files group. It first asks for a .vprofile file and records it
 * as most recent, then saves and closes editor documents and passes the selected files with it,
 * start flag true.
 */
using System.Windows.Forms;
using Sdl.Desktop.IntegrationApi.Extensions;
using Soltenor.Plugin.Ribbon.Actions.Default;
using Soltenor.Plugin.Ribbon.TabRibbons;
using Soltenor.Plugin.Rules;

namespace Soltenor.Plugin.Ribbon.Actions.Files
{
    [Action("BrowseProfileInFiles",
        Icon = "Soltenor_Icon",
        Name = "CheckWithSelectedProfileTitle",
        Description = "CheckWithSelectedProfileDescription")]
    [ActionLayout(typeof(SoltenorFilesRibbonGroup), 3, DisplayType.Default,
        "", false, DisplayType = DisplayType.Normal)]
    public class CheckWithSelectedProfileActionInFiles : BaseAction
    {
        public CheckWithSelectedProfileActionInFiles() :
            base(new CheckingRule(StartCheckRules.ShouldStart, ProfileRules.Selected, FilesRules.Selected))
        {
        }
    }
}
