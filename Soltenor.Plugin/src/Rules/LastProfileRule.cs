/*
 * Returns the first recent profile, or null when the list is empty.
 */
using System.Linq;

namespace Soltenor.Plugin.Rules
{
    public class LastProfileRule : DefaultProfileRule
    {
        public override string GetProfile()
        {
            return _profilePluginService.GetRecentProfiles().FirstOrDefault();
        }
    }
}
