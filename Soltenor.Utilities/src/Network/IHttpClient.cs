/*
 * Disposable HTTP client offering asynchronous POST with content and GET by URI string.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace Soltenor.Utilities.Network
{
    public interface IHttpClient : global::System.IDisposable
    {
        Task<HttpResponseMessage> PostAsync(string uri, HttpContent content);
        Task<HttpResponseMessage> GetAsync(string uri);
    }
}
