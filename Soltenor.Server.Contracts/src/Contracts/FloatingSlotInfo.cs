/*
 * Request describing one client session for a floating slot: the user and version running it, and
 * identifiers for the session, instance, machine and user SID. UptimeMs is a long count of
 * milliseconds.
 */
using System.Runtime.Serialization;

namespace Soltenor.Server.Contracts.Contracts
{
    [DataContract]
    public class FloatingSlotInfo : BaseRequestInfo
    {
        [DataMember]
        public string UserName { get; set; }
        
        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public string SessionKey { get; set; }

        [DataMember]
        public string InstanceId { get; set; }

        [DataMember]
        public string MachineId { get; set; }

        [DataMember]
        public string UserSid { get; set; }

        [DataMember]
        public long UptimeMs { get; set; }
    }
}
