/*
 * Request that carries check statistics as a single string.
 */
using System.Runtime.Serialization;

namespace Soltenor.Server.Contracts.Contracts
{
    [DataContract]
    public class StartCheckingInfo : BaseRequestInfo
    {
        [DataMember]
        public string CheckStatistic { get; set; }
    }
}
