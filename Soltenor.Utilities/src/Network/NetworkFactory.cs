/*
 * Builds a new NetworkManager on each Create call. Its JSON HTTP client goes through the system
 * proxy with default credentials, and it is paired with an EncryptedClient built from the embedded
 * RSA public key. The factory is exported through MEF as INetworkFactory and keeps no state
 * between calls. The caller owns each manager it returns and is responsible for disposing it.
 */
namespace Soltenor.Utilities.Network
{
    using global::System.ComponentModel.Composition;
    using global::System.Net;
    using global::System.Net.Http;
    using Soltenor.Server.Contracts.NetworkExchange.Client;

    [Export(typeof(INetworkFactory))]
    internal class NetworkFactory : INetworkFactory
    {
        #region Constants

        private const string PublicKey = "<RSAKeyValue><Modulus>jYAnXk+cWcOvfqkgdBj6+myBHDY2IztMZKlzUhKse2ZN/U1qiKMbt6g/YFxbWEgjWzox1X5DA+q4PgJyexbJdGFMi7MeQKiaRhrKhNLdpgZdbQlebc/BpxbSppqKkUB8tMie7C2QY5ZezH4HwGucagpR30GLhtVKVbipA3ldBndLU+Pd+MDCj/ia0D5M1Gs2/idNTEIiWIuh+DI+GqquJhPBzeQn8+NU1b8JfLn+ahNiGDIKGn7L4hXb7XfHkls2/IvZaqt0fE25yhZrMTsYHigAjXHcov8kauXy234ZJyBjo/oO1JLbjKECOOp98MAn5VNqTUShplX4k7c94dkZnw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        #endregion

        public INetworkManager Create()
        {
            var encryptedClient = new EncryptedClient(PublicKey);
            var proxy = WebRequest.GetSystemWebProxy();
            // The proxy authenticates with the process's current security context rather than
            // anonymously.
            proxy.Credentials = CredentialCache.DefaultCredentials;

            return new NetworkManager(
                new JsonHttpClient(new HttpClientHandler { Proxy = proxy, UseProxy = true, UseDefaultCredentials = true }),
                encryptedClient);
        }
    }
}
