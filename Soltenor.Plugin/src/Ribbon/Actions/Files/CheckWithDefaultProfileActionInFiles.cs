/*
 * Places a button at slot 2 of the Files group. It saves and closes any open editor documents,
 * then passes the Files view's selected files with the default rule's null profile and the start
 * flag true.
 */
using System.Windows.Forms;
using Sdl.Desktop.IntegrationApi.Extensions;
using Soltenor.Plugin.Ribbon.Actions.Default;
using Soltenor.Plugin.Ribbon.TabRibbons;
using Soltenor.Plugin.Rules;

namespace Soltenor.Plugin.Ribbon.Actions.Files
{
    [Action("DefaultProfileInFiles",
        Icon = "Profile_Icon",
        Name = "CheckWithDefaultProfileTitle",
        Description = "CheckWithDefaultProfileDescription")]
    [ActionLayout(typeof(SoltenorFilesRibbonGroup), 2, DisplayType.Default,
        "", false, DisplayType = DisplayType.Normal)]
    public class CheckWithDefaultProfileActionInFiles : BaseAction
    {
        public CheckWithDefaultProfileActionInFiles() :
            base(new CheckingRule(StartCheckRules.ShouldStart, ProfileRules.Default, FilesRules.Selected))
        {
        }
    }
}
