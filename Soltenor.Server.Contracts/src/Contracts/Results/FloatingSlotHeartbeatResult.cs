/*
 * Data contract whose five DataMember properties travel together as one heartbeat reply.
 */
using System;
using System.Runtime.Serialization;


namespace Soltenor.Server.Contracts.Contracts.Results
{
  [DataContract]
  public class FloatingSlotHeartbeatResult
  {
    [DataMember]
    public HeartbeatStatus Status { get; set; }

    [DataMember]
    public DateTime ServerTime { get; set; }

    [DataMember]
    public int NextHeartbeatInSec { get; set; }

    [DataMember]
    public bool NetworkNotAvailable { get; set; }

    /// <summary>
    /// Nullable, so a reply can leave the stamp unset.
    /// </summary>
    [DataMember]
    public long? LicenseStamp { get; set; }
  }
}
