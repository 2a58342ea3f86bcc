/*
 * An HttpClient that also serves as IHttpClient, forwarding that interface's POST and GET to the
 * base HttpClient overloads.
 */
namespace Soltenor.Utilities.Network
{
    using global::System.Net.Http;
    using global::System.Threading.Tasks;

    public class JsonHttpClient : HttpClient, IHttpClient
    {
        public JsonHttpClient(HttpClientHandler httpClientHandler) : base(httpClientHandler)
        {
            // Turns off Expect: 100-continue, so a POST body goes out with its headers instead of
            // waiting for an interim server reply.
            DefaultRequestHeaders.ExpectContinue = false;
        }

        Task<HttpResponseMessage> IHttpClient.PostAsync(string uri, HttpContent content)
        {
            return PostAsync(uri, content);
        }

        Task<HttpResponseMessage> IHttpClient.GetAsync(string uri)
        {
            return GetAsync(uri);
        }
    }
}
