/*
 * Creates the IBlFileSaver to use for a particular IBlFile.
 */
using Soltenor.Core.Data.Files.BlFiles.Interfaces;

namespace Soltenor.Core.Data.Files.Services.Interfaces
{
    public interface IBlFileSaverFactory
    {
        IBlFileSaver Create(IBlFile file);
    }
}
