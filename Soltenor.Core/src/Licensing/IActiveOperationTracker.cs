/*
 * Reports through IsCheckRunning whether a check operation is running.
 */
namespace Soltenor.Core.Licensing
{
    public interface IActiveOperationTracker
    {
        bool IsCheckRunning { get; }
    }
}
