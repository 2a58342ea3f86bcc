/*
 * Holds the shared start-flag sources: one always true, one always false.
 */
namespace Soltenor.Plugin.Rules
{
    public static class StartCheckRules
    {
        public static readonly IStartCheckRule ShouldStart = new ShouldStartRule();
        public static readonly IStartCheckRule WithoutStart = new WithoutStartRule();
    }
}
