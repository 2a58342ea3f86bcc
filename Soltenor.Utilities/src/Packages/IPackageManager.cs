/*
 * Creates a new package or opens an existing one at a path.
 */
namespace Soltenor.Utilities.Packages
{
    public interface IPackageManager
    {
        IPackage Create(string path);
        IPackage Open(string path);
    }
}
