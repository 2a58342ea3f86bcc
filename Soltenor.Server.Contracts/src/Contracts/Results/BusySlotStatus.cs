/*
 * Three busy states; Working comes first, so it is the default.
 */
namespace Soltenor.Server.Contracts.Contracts.Results
{
  public enum BusySlotStatus
  {
    Working,
    ReservedForLegacyClients,
    UsedByLegacyClient
  }
}
