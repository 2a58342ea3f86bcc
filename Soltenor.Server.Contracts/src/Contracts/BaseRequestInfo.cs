/*
 * Identifying fields shared by the request contracts that derive from it; these are serialized
 * along with each derived type's own members.
 */
using System.Runtime.Serialization;

namespace Soltenor.Server.Contracts.Contracts
{
    [DataContract]
    public abstract class BaseRequestInfo
    {
        [DataMember]
        public string Key { get; set; }

        [DataMember]
        public string HardwareId { get; set; }

        [DataMember]
        public string MachineName { get; set; }
    }
}
