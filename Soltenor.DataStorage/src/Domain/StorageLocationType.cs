/*
 * Location kinds; IDataProvider.CreateDatabase returns one of these values.
 */
namespace Soltenor.DataStorage.Domain
{
    public enum StorageLocationType
    {
        Default,
        Selected
    }
}
