/*
 * A disposable package whose parts are read and written as bytes by URI.
 */
namespace Soltenor.Utilities.Packages
{
    public interface IPackage : global::System.IDisposable
    {
        byte[] GetPart(string uri);
        void CreatePart(string uri, string contentType, byte[] data);
    }
}
