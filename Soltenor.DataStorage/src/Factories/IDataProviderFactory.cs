/*
 * Returns a data provider for a storage type and a storage path.
 */
using Soltenor.DataStorage.Domain;
using Soltenor.DataStorage.Providers;

namespace Soltenor.DataStorage.Factories
{
    public interface IDataProviderFactory
    {
        IDataProvider GetProvider(StorageType storageType, string storagePath);
    }
}
