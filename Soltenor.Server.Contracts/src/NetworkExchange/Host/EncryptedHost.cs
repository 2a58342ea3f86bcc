/*
 * Server side of the exchange. It decrypts the request's AES key with the RSA private key, then
 * decrypts the payload with that AES key. It keeps the AES service so the reply is encrypted with
 * the same key. The instance therefore holds the state of its last request: CreateResponse needs a
 * prior ReceiveRequest and uses that latest request's key.
 */
using System;
using System.Diagnostics;
using Soltenor.Server.Contracts.CryptoServices;
using Soltenor.Server.Contracts.Messages;
using Soltenor.Server.Contracts.Utilities;

namespace Soltenor.Server.Contracts.NetworkExchange.Host
{
    public class EncryptedHost : INetworkHost
    {
        private readonly string _secretKey;
        private AesCryptoService _aesCryptoService;
        private readonly RsaCryptoService _rsaCryptoService = new RsaCryptoService();

        public EncryptedHost(string secretKey)
        {
            _secretKey = secretKey;
        }

        public ResponseMessage CreateResponse(object o)
        {
            Trace.Assert(
                _aesCryptoService != null, 
                "Need to receive a request before creating response");

            string model = JsonUtility.SerializedToString(o);

            return new ResponseMessage
            {
                M = Convert.ToBase64String(_aesCryptoService.Encrypt(model))
            };
        }

        public T ReceiveRequest<T>(RequestMessage message)
        {
            var aesInfo = JsonUtility.Deserialized<Contracts.AesInfo>(
                _rsaCryptoService.Decrypt(
                    Convert.FromBase64String(message.K), 
                    _secretKey)
                );

            // Replaces any session from an earlier request. A request built from a null object
            // decrypts to an empty string, which yields default(T).
            _aesCryptoService = new AesCryptoService(aesInfo.Key, aesInfo.IV);

            return JsonUtility.DeserializedString<T>(
                _aesCryptoService.Decrypt(
                    Convert.FromBase64String(message.M)
                )
            );
        }
    }
}
