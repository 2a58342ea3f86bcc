/*
 * Envelope: K holds the RSA-wrapped AES key and M the encrypted payload, both in base64.
 */
using System.Runtime.Serialization;

namespace Soltenor.Server.Contracts.Messages
{
    [DataContract]
    public class RequestMessage
    {
        [DataMember] public string M { get; set; }
        [DataMember] public string K { get; set; }
    }
}
