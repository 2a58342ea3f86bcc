namespace Soltenor.Server.Contracts.Contracts.Results
{
  /// <summary>
  /// Values travel by name, so renaming one breaks older peers.
  /// </summary>
  public enum AcquireSlotStatus
  {
    New,
    Reused,
    ReclaimedOwn,
    Busy,
    NotFloating,
    LicenseInvalid
  }
}
