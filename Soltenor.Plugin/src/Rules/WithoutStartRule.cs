/*
 * Acts as the start-check source that always reports false.
 */
namespace Soltenor.Plugin.Rules
{
    public class WithoutStartRule : IStartCheckRule
    {
        public bool ShouldStartCheck => false;
    }
}
