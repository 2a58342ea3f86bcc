/*
 * Posts JSON requests and returns their deserialized replies, either plain or through an
 * encryption layer, and also downloads raw bytes. Send and SendEncrypted both go through
 * SendInternal, which posts with the injected IHttpClient, and they block the caller on its
 * result. SendEncryptedSync uses a separate HttpWebRequest path with its own proxy and a 20-second
 * timeout. For encrypted calls, the encrypted client wraps the payload in a RequestMessage and
 * unwraps the ResponseMessage into the caller's type. IsNetworkAvailable uses neither client.
 */
namespace Soltenor.Utilities.Network
{
    using global::System;
    using global::System.IO;
    using global::System.Net;
    using global::System.Net.Http;
    using global::System.Text;
    using global::System.Threading.Tasks;
    using Soltenor.Server.Contracts.Messages;
    using Soltenor.Server.Contracts.NetworkExchange.Client;
    using Soltenor.Server.Contracts.Utilities;

    internal class NetworkManager : INetworkManager
    {
        private readonly IHttpClient _httpClient;

        /// <summary>
        /// Null when the one-argument constructor is used; SendEncrypted and SendEncryptedSync then
        /// fail with a NullReferenceException.
        /// </summary>
        private readonly INetworkClient _encryptedClient;

        public NetworkManager(IHttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public NetworkManager(IHttpClient httpClient, INetworkClient encryptedClient)
            : this(httpClient)
        {
            _encryptedClient = encryptedClient;
        }

        public K Send<T, K>(string uri, T data)
            where T : class
            where K : class
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data), "The data parameter can't be null.");
            }

            // Blocks on the task, so an HTTP or deserialization failure arrives wrapped in an
            // AggregateException instead of being thrown directly.
            return SendInternal<T, K>(uri, data).Result;
        }

        public K SendEncrypted<T, K>(string uri, T data)
            where T : class
            where K : class
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data), "The data parameter can't be null.");
            }

            var request = _encryptedClient.CreateRequest(data);

            // The wire body is always the RequestMessage envelope, and the reply is always read as
            // a ResponseMessage, whatever T and K are. The encrypted client maps between these
            // envelopes and the caller's types.
            var response = SendInternal<RequestMessage, ResponseMessage>(uri, request).Result;

            return _encryptedClient.ReceiveResponse<K>(response);
        }

        /// <summary>
        /// Because this is virtual, a derived class can replace the transport that both Send and
        /// SendEncrypted use.
        /// </summary>
        protected virtual async Task<K> SendInternal<T, K>(string uri, T data)
            where T : class
            where K : class
        {
            // serialize data
            var body = new ByteArrayContent(JsonUtility.Serialized(data));
            body.Headers.ContentType = new global::System.Net.Http.Headers.MediaTypeHeaderValue("application/json");

            // make the request
            var response = await _httpClient.PostAsync(uri, body).ConfigureAwait(false);
            // Any non-2xx status throws before the body is read, so an error page is never
            // deserialized as K.
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception($"Status code: {response.StatusCode}. Request message: {response.RequestMessage}.");
            }

            // get and deserialize the response
            return JsonUtility.DeserializedString<K>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
        }

        /// <summary>
        /// Issues a GET and returns the whole response body as bytes; a non-2xx status throws, as
        /// in SendInternal.
        /// </summary>
        public async Task<byte[]> DownloadData(string uri)
        {
            var response = await _httpClient.GetAsync(uri);

            if (!response.IsSuccessStatusCode)
            {
                throw new Exception($"Status code: {response.StatusCode}. Request message: {response.RequestMessage}.");
            }

            return await response.Content.ReadAsByteArrayAsync();
        }

        public K SendEncryptedSync<T, K>(string uri, T data)
            where T : class
            where K : class
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data), "The data parameter can't be null.");
            }

            var request = _encryptedClient.CreateRequest(data);

            var response = SendSync<RequestMessage, ResponseMessage>(uri, request);

            return _encryptedClient.ReceiveResponse<K>(response);
        }

        private static K SendSync<T, K>(string uri, T data)
            where T : class
            where K : class
        {
            // Serialize data
            var body = JsonUtility.Serialized(data);

            // Make the request
            var request = (HttpWebRequest)WebRequest.Create(uri);

            request.Method = "POST";
            request.ContentType = "application/json";
            // The value is in milliseconds, so this path gives up after 20 seconds.
            request.Timeout = 20000;
            request.Proxy = WebRequest.DefaultWebProxy;
            request.Proxy.Credentials = CredentialCache.DefaultCredentials;

            // The request stream is closed before GetResponse sends the request; a non-2xx status
            // makes GetResponse throw a WebException.
            using (var stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }

            // Get and deserialize the response
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                using (var stream = response.GetResponseStream())
                {
                    using (var reader = new StreamReader(stream, Encoding.UTF8))
                    {
                        return JsonUtility.DeserializedString<K>(reader.ReadToEnd());
                    }
                }
            }
        }

        public bool IsNetworkAvailable()
        {
            try
            {
                // Creates the COM object registered under this class ID and reads its
                // IsConnectedToInternet property through reflection. If creation or the property
                // read fails, the method falls back to whether any network interface is up.
                var networkListManagerType = global::System.Type.GetTypeFromCLSID(new Guid("DCB00C01-570F-4A9B-8D69-199FDBA5723B"));
                var networkListManager = Activator.CreateInstance(networkListManagerType);
                var isConnectedToInternetProperty = networkListManagerType.GetProperty("IsConnectedToInternet");
                return (bool)isConnectedToInternetProperty.GetValue(networkListManager);
            }
            catch
            {
                return global::System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
            }
        }

        public void Dispose()
        {
            // Only the HTTP client is disposed; the encrypted client is left untouched.
            _httpClient.Dispose();
        }
    }
}
