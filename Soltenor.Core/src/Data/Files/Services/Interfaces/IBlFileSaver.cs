/*
 * Saves a given IBlFile asynchronously and returns a Task to await.
 */
using System.Threading.Tasks;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;

namespace Soltenor.Core.Data.Files.Services.Interfaces
{
    public interface IBlFileSaver
    {
        Task SaveBlFile(IBlFile file);
    }
}
