/*
 * Request that carries a key together with the client's version, user name and OS details.
 */
using System.Runtime.Serialization;

namespace Soltenor.Server.Contracts.Contracts
{
    [DataContract]
    public class KeyInfo : BaseRequestInfo
    {
        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string OsVersion { get; set; }

        [DataMember]
        public string OsBits { get; set; }

        /// <summary>
        /// Computed and not serialized; it is true only when MachineName is non-empty, so null or
        /// "" gives false.
        /// </summary>
        public bool IsFullActivationInfo => !string.IsNullOrEmpty(MachineName);
    }
}
