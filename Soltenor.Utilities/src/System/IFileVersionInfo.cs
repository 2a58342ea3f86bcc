/*
 * Reads the major file version number of the file at a path.
 */
namespace Soltenor.Utilities.System
{
    public interface IFileVersionInfo
    {
         int GetFileMajorVersion(string filePath);
    }
}
