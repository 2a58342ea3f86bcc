/*
 * Server reply to a slot request: whether a slot is free, the busy slots, a status and an optional
 * server time.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Soltenor.Server.Contracts.Contracts.Results
{
    [DataContract]
    public class AcquireFloatingResult
    {
        [DataMember]
        public bool IsSlotAvailable { get; set; }
        
        [DataMember]
        public List<SlotInfo> BusySlots { get; set; }

        [DataMember]
        public bool NetworkNotAvailable { get; set; }

        [DataMember]
        public AcquireSlotStatus Status { get; set; }

        [DataMember]
        public DateTime? ServerTime { get; set; }

        /// <summary>
        /// Sets only IsSlotAvailable. The JSON serializer does not run constructors, so
        /// deserialized instances take all their values from the data members.
        /// </summary>
        public AcquireFloatingResult(bool result)
        {
            IsSlotAvailable = result;
        }
    }
}
