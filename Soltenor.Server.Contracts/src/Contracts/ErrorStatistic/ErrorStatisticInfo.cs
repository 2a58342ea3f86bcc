/*
 * Request that carries the identifying base fields plus a list of per-group error counts.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Soltenor.Server.Contracts.Contracts.ErrorStatistic
{
    [DataContract]
    public class ErrorStatisticInfo : BaseRequestInfo
    {
        [DataMember]
        public List<ErrorGroupInfo> Groups { get; set; }
    }
}
