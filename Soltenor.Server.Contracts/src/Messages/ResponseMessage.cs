/*
 * Envelope whose M holds the base64 AES-encrypted reply JSON.
 */
using System.Runtime.Serialization;

namespace Soltenor.Server.Contracts.Messages
{
    [DataContract]
    public class ResponseMessage
    {
        [DataMember] public string M { get; set; }
    }
}
