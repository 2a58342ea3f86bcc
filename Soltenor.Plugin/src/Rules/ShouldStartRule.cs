/*
 * Acts as the start-check source that always reports true.
 */
namespace Soltenor.Plugin.Rules
{
    public class ShouldStartRule : IStartCheckRule
    {
        public bool ShouldStartCheck => true;
    }
}
