/*
 * Gets and stores a single key string.
 */
namespace Soltenor.Utilities.Storages
{
    public interface IKeyStorage
    {
        string GetKey();
        void SetKey(string key);
    }
}
