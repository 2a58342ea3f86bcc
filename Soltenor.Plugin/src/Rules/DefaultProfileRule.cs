/*
 * Acts as the profile source that yields null. It holds the shared profile service that the last
 * and selected subclasses use when they override GetProfile.
 */
using Soltenor.Plugin.Services;

namespace Soltenor.Plugin.Rules
{
    public class DefaultProfileRule : IProfileRule
    {
        protected readonly IProfilePluginService _profilePluginService;

        public DefaultProfileRule()
        {
            _profilePluginService = ProfilePluginService.Instance;
        }

        public virtual string GetProfile()
        {
            return null;
        }
    }
}
