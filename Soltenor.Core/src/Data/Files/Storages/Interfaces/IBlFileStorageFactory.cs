/*
 * Returns the IBlFileStorage for a path, lists storage info strings, and reports whether a path is
 * supported.
 */
using System.Collections.Generic;

namespace Soltenor.Core.Data.Files.Storages.Interfaces
{
    public interface IBlFileStorageFactory
    {
        IBlFileStorage GetStorage(string path);
        IEnumerable<string> GetStoragesInfo();

        bool IsFileSupported(string path);
    }
}
