/*
 * Describes one occupied slot: the machine, user and version holding it, its status, and FreeAt, a
 * time that may be absent.
 */
using System;
using System.Runtime.Serialization;
using Soltenor.Server.Contracts.Contracts.Results;

namespace Soltenor.Server.Contracts.Contracts
{
    [DataContract]
    public class SlotInfo
    {
        [DataMember]
        public string MachineName { get; set; }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public BusySlotStatus SlotStatus { get; set; }

        [DataMember]
        public DateTime? FreeAt { get; set; }

        [DataMember]
        public string Version { get; set; }
    }
}
