/*
 * Loads the file at a path and returns a container of IBlFile entries rather than a single file.
 */
using Soltenor.Core.Data.Files.FileContainers.Interfaces;

namespace Soltenor.Core.Data.Files.Services.Interfaces
{
    public interface IBlFileLoader
    {
        IBlFileContainer LoadBlFile(string path);
    }
}
