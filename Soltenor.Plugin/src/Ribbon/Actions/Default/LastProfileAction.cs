/*
 * Serves as the base for the last-profile buttons. The button shows only while a recent profile
 * exists and is captioned with its name, and both are refreshed whenever the recent list changes.
 */
using System.IO;
using Soltenor.Plugin.Rules;
using Soltenor.Plugin.Services;

namespace Soltenor.Plugin.Ribbon.Actions.Default
{
    public abstract class LastProfileAction : BaseAction
    {
        protected LastProfileAction(CheckingRule rule) : base(rule)
        {
            SetProfile();
            ProfilePluginService.Instance.RecentProfileUpdated += (sender, args) =>
            {
                SetProfile();
            };
        }

        private void SetProfile()
        {
            var profile = Rule.Profile;
            Available = profile != null;
            if (Available)
            {
                // For example, C:\p\Strict.vprofile gives "Check with Strict".
                Text = $"Check with {Path.GetFileNameWithoutExtension(profile)}";
            }
        }
    }
}
