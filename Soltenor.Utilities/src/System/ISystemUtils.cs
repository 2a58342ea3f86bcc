/*
 * Bundles the file, process, path, assembly, directory and file-version abstractions into one
 * access point.
 */
namespace Soltenor.Utilities.System
{
    public interface ISystemUtils
    {
        IFile File { get; }
        IProcess Process { get; }
        IPath Path { get; }
        IAssembly Assembly { get; }
        IDirectory Directory { get; }
        IFileVersionInfo FileVersionInfo { get; }
    }
}
