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
    }
}
