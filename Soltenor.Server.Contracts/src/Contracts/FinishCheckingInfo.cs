/*
 * Request that reports how long checking ran, as a fractional number of minutes.
 */
using System.Runtime.Serialization;

namespace Soltenor.Server.Contracts.Contracts
{
    [DataContract]
    public class FinishCheckingInfo : BaseRequestInfo
    {
        [DataMember]
        public double WorkingMinutes { get; set; }
    }
}
