/*
 * Decompresses the file at one path into another path.
 */
namespace Soltenor.Utilities.Compression
{
    public interface IZipUtility
    {
        void Decompress(string path, string decompressPath);
    }
}
