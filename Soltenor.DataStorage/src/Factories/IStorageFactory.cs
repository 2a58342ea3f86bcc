/*
 * Builds an IStorage from a storage path, an app data path and a schema.
 */
using Soltenor.DataStorage.Schemas;
using Soltenor.DataStorage.Storages;

namespace Soltenor.DataStorage.Factories
{
    public interface IStorageFactory
    {
        IStorage GetStorage(string storagePath, string appDataPath, IStorageSchema schema);
    }
}
