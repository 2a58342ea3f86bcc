/*
 * Asks for a .vprofile file on every call and records the choice through UpdateRecentProfile. On
 * cancel it throws ActionCanceledException so the command stops before any files are gathered.
 */
using System.Windows.Forms;
using Soltenor.Plugin.Exceptions;

namespace Soltenor.Plugin.Rules
{
    public class SelectedProfileRule : DefaultProfileRule
    {
        public override string GetProfile()
        {
            var profileDialog = new OpenFileDialog { Filter = "Soltenor profile|*.vprofile" };
            // Only Cancel aborts; any other result uses FileName.
            if (profileDialog.ShowDialog() == DialogResult.Cancel)
            {
                throw new ActionCanceledException();
            }

            var profile = profileDialog.FileName;
            UpdateTheLastProfile(profile);

            return profile;
        }

        private void UpdateTheLastProfile(string profile)
        {
            _profilePluginService.UpdateRecentProfile(profile);
        }
    }
}
