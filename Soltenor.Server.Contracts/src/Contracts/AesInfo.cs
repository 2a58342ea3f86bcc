/*
 * Holds the AES key and IV as serializable byte arrays, so the session key can travel inside a
 * request.
 */
using System.Runtime.Serialization;

namespace Soltenor.Server.Contracts.Contracts
{
    [DataContract]
    public class AesInfo
    {
        [DataMember] public byte[] Key { get; set; }
        [DataMember] public byte[] IV { get; set; }

        public AesInfo(byte[] key, byte[] IV)
        {
            Key = key;
            this.IV = IV;
        }
    }
}
