/*
 * Locks and unlocks the file at a path through two separate calls.
 */
namespace Soltenor.Core.Data.Files.Services.Interfaces
{
    public interface IFileLockService
    {
        void Lock(string path);
        void Unlock(string path);
    }

}
