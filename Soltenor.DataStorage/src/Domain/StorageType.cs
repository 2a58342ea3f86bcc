/*
 * Storage kinds a provider factory can build; the migrator requests SqlCe.
 */
namespace Soltenor.DataStorage.Domain
{
    public enum StorageType
    {
        SqlCe,
        MsSql
    }
}
