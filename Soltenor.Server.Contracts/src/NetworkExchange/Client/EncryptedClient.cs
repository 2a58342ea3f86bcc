/*
 * Client side of a hybrid scheme. Each request gets a new AES key, which is RSA-encrypted with the
 * server's public key and sent beside the AES-encrypted JSON payload. The same AES instance is
 * kept to decrypt the reply. So ReceiveResponse must follow CreateRequest, and it applies only to
 * the latest request.
 */
using System;
using Soltenor.Server.Contracts.CryptoServices;
using Soltenor.Server.Contracts.Messages;
using Soltenor.Server.Contracts.Utilities;

namespace Soltenor.Server.Contracts.NetworkExchange.Client
{
    public class EncryptedClient : INetworkClient
    {
        private readonly string _publicKey;
        private AesCryptoService _aesCryptoService;

        public EncryptedClient(string publicKey)
        {
            _publicKey = publicKey;
        }

        public RequestMessage CreateRequest(object o)
        {
            // A fresh key is made for each request; calling ReceiveResponse before any
            // CreateRequest hits a null reference.
            _aesCryptoService = new AesCryptoService();
            string model = JsonUtility.SerializedToString(o);
            byte[] response = JsonUtility.Serialized(_aesCryptoService.GetAesInfo());
            var rsaCryptoService = new RsaCryptoService();
            return new RequestMessage
            {
                K = Convert.ToBase64String(rsaCryptoService.Encrypt(response, _publicKey)), 
                M = Convert.ToBase64String(_aesCryptoService.Encrypt(model))
            };
        }

        public T ReceiveResponse<T>(ResponseMessage message)
        {
            // A null message yields default(T), for example null for a class.
            return message != null
                ? JsonUtility.DeserializedString<T>(
                    _aesCryptoService.Decrypt(
                        Convert.FromBase64String(
                            message.M)))
                : default;
        }
    }
}
