/*
 * Holds the shared profile sources: null, the most recent profile, or one picked through a file
 * dialog.
 */
namespace Soltenor.Plugin.Rules
{
    public static class ProfileRules
    {
        public static readonly IProfileRule Default = new DefaultProfileRule();
        public static readonly IProfileRule Last = new LastProfileRule();
        public static readonly IProfileRule Selected = new SelectedProfileRule();
    }
}
