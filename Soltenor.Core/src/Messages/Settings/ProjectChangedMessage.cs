/*
 * The constructor sets both flags true. Default is one shared instance whose public setters let
 * any holder change it for every user.
 */
namespace Soltenor.Core.Messages.Settings
{
    public class ProjectChangedMessage
    {
        public static ProjectChangedMessage Default = new ProjectChangedMessage();


        public bool NeedSave { get; set; }
        public bool SettingsAffected { get; set; }


        public ProjectChangedMessage()
        {
            NeedSave = true;
            SettingsAffected=true;
        }
    }
}
