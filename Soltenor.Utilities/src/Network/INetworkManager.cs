/*
 * Sends a reference-type payload to a URI and returns a reference-type reply, with plain and
 * encrypted variants. It also downloads raw bytes asynchronously and checks whether the network is
 * available.
 */
using System.Threading.Tasks;

namespace Soltenor.Utilities.Network
{
    public interface INetworkManager : global::System.IDisposable
    {
        K Send<T, K>(string uri, T data) where T : class where K : class;
        K SendEncrypted<T, K>(string uri, T data) where T : class where K : class;
        K SendEncryptedSync<T, K>( string uri, T data )  where T : class where K : class;
        Task<byte[]> DownloadData(string uri);
        bool IsNetworkAvailable();
    }
}
