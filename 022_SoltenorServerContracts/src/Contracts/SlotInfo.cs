using System.Runtime.Serialization;

namespace Soltenor.Server.Contracts.Contracts
{
    [DataContract]
    public class SlotInfo
    {
        [DataMember]
        public string MachineName { get; set; }

        [DataMember]
        public string UserName { get; set; }
    }
}
