/*
 * Contract for a rule exposing a read-only flag for whether checking starts.
 */
namespace Soltenor.Plugin.Rules
{
    public interface IStartCheckRule
    {
        bool ShouldStartCheck { get; }
    }
}
