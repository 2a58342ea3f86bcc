/*
 * Request that carries the client's version string with the identifying fields.
 */
using System.Runtime.Serialization;

namespace Soltenor.Server.Contracts.Contracts
{
    [DataContract]
    public class VersionInfo : BaseRequestInfo
    {
        [DataMember]
        public string Version { get; set; }
    }
}
