/*
 * Path string helpers: extension, file name with or without extension, parent directory, joining
 * segments, and temporary file names.
 */
namespace Soltenor.Utilities.System
{
    public interface IPath
    {
        string GetExtension(string path);
        string Combine(params string[] args);
        string GetFileName(string path);
        string GetFileNameWithoutExtension(string path);
        string GetDirectory(string path);
        string GetTempFileName();
    }
}
