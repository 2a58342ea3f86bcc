/*
 * A file storage with a description, the file extensions it handles and an IsActive flag. It loads
 * a path into a container of files, unloads a single IBlFile, and saves one asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Core.Data.Files.FileContainers.Interfaces;

namespace Soltenor.Core.Data.Files.Storages.Interfaces
{
    public interface IBlFileStorage
    {
        string Description { get; }
        IEnumerable<string> Extensions { get; }
        bool IsActive { get; }
        IBlFileContainer Load(string path);
        void Unload(IBlFile file);
        Task Save(IBlFile file);
    }
}
