/*
 * Creates an IXlsFile for a given path.
 */
namespace Soltenor.Core.Domain.XlsFiles.Interfaces
{
    public interface IXlsFileManager
    {
        IXlsFile Create(string path);
    }
}
