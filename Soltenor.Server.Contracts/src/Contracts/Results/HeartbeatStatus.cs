/*
 * Three heartbeat outcomes; Ok comes first, so it is the default.
 */
namespace Soltenor.Server.Contracts.Contracts.Results
{
  public enum HeartbeatStatus
  {
    Ok,
    Reacquire,
    Superseded
  }
}
