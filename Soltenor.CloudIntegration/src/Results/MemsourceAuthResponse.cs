/*
 * Login response mapped from JSON: the user record, the session token, its expiry and the time all
 * sessions were last invalidated. Both times are kept as unparsed strings.
 */
using System.Runtime.Serialization;
using Soltenor.CloudIntegration.Results.Memsource;

namespace Soltenor.CloudIntegration.Results
{
    [DataContract]
    public class MemsourceAuthResponse
    {
        [DataMember(Name = "user")]
        public MemsourceUser User { get; set; }

        [DataMember(Name = "token")]
        public string Token { get; set; }

        [DataMember(Name = "expires")]
        public string Expires { get; set; }

        [DataMember(Name = "lastInvalidateAllSessionsPerformed")]
        public string LastInvalidateAllSessionsPerformed { get; set; }
    }
}
