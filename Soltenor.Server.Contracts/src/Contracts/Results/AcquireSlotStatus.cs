namespace Soltenor.Server.Contracts.Contracts.Results
{
  /// <summary>
  /// Values travel as numbers, so reordering them breaks older peers.
  /// </summary>
  public enum AcquireSlotStatus
  {
    New,
    Reused,
    ReclaimedOwn,
    Busy,
    NotFloating,
    InvalidStart
  }
}
