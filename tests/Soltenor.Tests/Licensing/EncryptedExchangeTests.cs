/*
 * Checks the encrypted exchange between EncryptedClient and EncryptedHost. A client built from the
 * public half of an RSA key pair seals a request, and a host built from the full pair opens it.
 * The host's answer then goes back the other way to the client. Each sealed message makes a JSON
 * round trip before it is opened, so the test covers what survives serialization. A second test
 * seals for one key pair, opens with another and expects any exception.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using Soltenor.Server.Contracts.Contracts;
using Soltenor.Server.Contracts.Contracts.Results;
using Soltenor.Server.Contracts.Messages;
using Soltenor.Server.Contracts.NetworkExchange.Client;
using Soltenor.Server.Contracts.NetworkExchange.Host;
using Soltenor.Server.Contracts.Utilities;
using Xunit;

namespace Soltenor.Tests.Licensing
{
    public class EncryptedExchangeTests
    {
        /// <summary>
        /// A 2048-bit pair: ToXmlString(false) gives only the public parameters, ToXmlString(true)
        /// adds the private ones, which the host needs to open requests.
        /// </summary>
        private static RSACryptoServiceProvider NewKeyPair() => new RSACryptoServiceProvider(2048);

        // Messages cross the wire as JSON, as NetworkManager sends them.
        private static T OverWire<T>(T message) => JsonUtility.DeserializedString<T>(JsonUtility.SerializedToString(message));

        [Fact]
        public void RequestSealedByClientIsOpenedByHostAndAnswerComesBack()
        {
            var rsa = NewKeyPair();
            var client = new EncryptedClient(rsa.ToXmlString(false));
            var host = new EncryptedHost(rsa.ToXmlString(true));

            var request = OverWire(client.CreateRequest(new FloatingSlotInfo { Key = "K-1", MachineName = "pc", SessionKey = "s", UptimeMs = 42 }));
            var opened = host.ReceiveRequest<FloatingSlotInfo>(request);
            // Comparing one object array reports all four fields in a single failure; 42L is
            // written as a long because a boxed int 42 does not equal a boxed long 42.
            Assert.Equal(new object[] { "K-1", "pc", "s", 42L }, new object[] { opened.Key, opened.MachineName, opened.SessionKey, opened.UptimeMs });

            var answer = OverWire(host.CreateResponse(new ValidateKeyResult
            {
                Status = ValidationLicenseStatus.LicenseRevoked,
                LicenseStamp = 7,
                UserMessages = new List<UserMessageInfo> { new UserMessageInfo { Id = "m1", Severity = UserMessageSeverity.Warning } }
            }));
            // The client opens the answer with the same key pair it sealed the request for, so the
            // reply travels the opposite way over the same keys.
            var result = client.ReceiveResponse<ValidateKeyResult>(answer);
            Assert.Equal(ValidationLicenseStatus.LicenseRevoked, result.Status);
            Assert.Equal(7L, result.LicenseStamp);
            Assert.Equal(UserMessageSeverity.Warning, Assert.Single(result.UserMessages).Severity);
        }

        [Fact]
        public void RequestSealedForAnotherKeyIsNotOpened()
        {
            var request = new EncryptedClient(NewKeyPair().ToXmlString(false)).CreateRequest(new KeyInfo { Key = "K-1" });
            // Mono may unpad the wrong key's output without complaint; the key bytes then fail to read.
            Assert.ThrowsAny<System.Exception>(() => new EncryptedHost(NewKeyPair().ToXmlString(true)).ReceiveRequest<KeyInfo>(request));
        }
    }
}
