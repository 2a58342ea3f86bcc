/*
 * Makes a backup of the file at the given path.
 */
namespace Soltenor.Core.Data.Files.Services.Interfaces
{
    public interface IFileBackupService
    {
        void Backup(string path);
    }
}
